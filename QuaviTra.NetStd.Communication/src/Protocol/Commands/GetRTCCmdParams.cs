using System.Diagnostics.CodeAnalysis;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command parameter container for command 'Get RTC'
/// </summary>
[SuppressMessage("ReSharper", "InconsistentNaming")]
public class GetRTCCmdParams : EECmdParamBase
{
    /// <summary>
    /// Constructor
    /// </summary>
    public GetRTCCmdParams()
        : base(36)
    {
        // Same command number as SetRTCCmdParams. Byte 0 = 0 marks a read, where set uses 1.
        CmdData = new byte[2];
        CmdData[0] = 0; // <-- Set ==> false
        CmdData[1] = 0; // <-- DST mode none
    }
}
