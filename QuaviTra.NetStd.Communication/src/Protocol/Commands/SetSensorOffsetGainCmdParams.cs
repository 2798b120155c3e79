using System.Diagnostics.CodeAnalysis;
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command parameter container for command 'Set sensor offset & gain params'
/// </summary>
[SuppressMessage("ReSharper", "InconsistentNaming")]
public class SetSensorOffsetGainCmdParams : EECmdParamBase
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="offset">Value to be set to sensor offset parameter</param>
    /// <param name="gain">Value to be set to sensor gain parameter</param>
    /// <param name="pairIdx">Set sensor offset & gain parameters pair, 
    /// set value to 2 for e.g. 2nd RH offset & gain values</param>
    public SetSensorOffsetGainCmdParams(
        float offset, float gain, byte pairIdx = 1)
        : base(121)
    {
        // 9 bytes: offset at 0..3, gain at 4..7, pair index at 8. The pair index is always sent,
        // even for 1, whereas the get command leaves it out for pair 1.
        CmdData = new byte[9];
        ByteConverter.CopyToArray(offset, CmdData, 0);
        ByteConverter.CopyToArray(gain, CmdData, 4);
        CmdData[8] = pairIdx;
    }
}
