using System.Diagnostics.CodeAnalysis;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command parameter container for command 'Get sensor resistance offset'
/// </summary>
[SuppressMessage("ReSharper", "InconsistentNaming")]
public class GetSensorResistanceOffsetCmdParams : EECmdParamBase
{
    /// <summary>
    /// Constructor
    /// </summary>
    public GetSensorResistanceOffsetCmdParams()
        : base(127)
    {
    }
}
