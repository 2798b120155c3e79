using System.Diagnostics.CodeAnalysis;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command result container for command 'Get RTC'.<br />
/// Data: status, mode and a float; then hour, minute, second, day, month, year (2 bytes), UTC
/// offset in seconds (4 bytes), DST mode and DST state, as SetRTCCmdParams writes them from byte 2 on.
/// </summary>
[SuppressMessage("ReSharper", "InconsistentNaming")]
public class GetRTCCmdResult : EECmdResultBase
{
    internal override int? CheckMinDataLength => 19;
}
