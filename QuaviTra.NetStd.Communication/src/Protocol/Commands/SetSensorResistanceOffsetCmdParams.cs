using System.Diagnostics.CodeAnalysis;
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command parameter container for command 'Set sensor resistance offset'
/// </summary>
[SuppressMessage("ReSharper", "InconsistentNaming")]
public class SetSensorResistanceOffsetCmdParams : EECmdParamBase
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="offset">Value to be set to sensor offset parameter</param>
    public SetSensorResistanceOffsetCmdParams(float offset)
        : base(122)
    {
        // One 4-byte float carries the resistance offset.
        CmdData = new byte[4];
        ByteConverter.CopyToArray(offset, CmdData, 0);
    }
}
