using System.Diagnostics.CodeAnalysis;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command parameter container for command 'Get sensor offset & gain params'
/// </summary>
[SuppressMessage("ReSharper", "InconsistentNaming")]
public class GetSensorOffsetGainCmdParams : EECmdParamBase
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="pairIdx">Interrogate sensor offset & gain parameters pair, 
    /// set value to 2 for e.g. 2nd RH offset & gain values</param>
    public GetSensorOffsetGainCmdParams(byte pairIdx = 1)
        : base(126, 
               pairIdx == 1 ? null : new[] { pairIdx })
    {
    }
}
