using System.Diagnostics.CodeAnalysis;
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command result container for command 'Get RTC'
/// </summary>
[SuppressMessage("ReSharper", "InconsistentNaming")]
public class GetRTCCmdResult : EECmdResultBase
{
    /// <summary>
    /// Date / time with offset
    /// </summary>
    public DateTimeOffset DateTime { get; private set; }

    /// <summary>
    /// Daylight saving mode (0 none, 1 Europe, 2 USA)
    /// </summary>
    public byte DaylightSavingMode { get; private set; }

    /// <summary>
    /// True while daylight saving time is active
    /// </summary>
    public bool DaylightSavingActive { get; private set; }

    internal override int? CheckMinDataLength => 19;

    internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
    {
        // Bytes 0..5: status, mode and a float; then hour, minute, second, day, month, year
        // (2 bytes), UTC offset in seconds (4 bytes), DST mode and DST state, as SetRTCCmdParams
        // writes them from byte 2 on.
        DateTime = new DateTimeOffset(
            ByteConverter.ToUInt16(Data, 11, reverseByteOrder), Data[10], Data[9],
            Data[6], Data[7], Data[8],
            TimeSpan.FromSeconds(ByteConverter.ToInt32(Data, 13, reverseByteOrder)));
        DaylightSavingMode = Data[17];
        DaylightSavingActive = Data[18] != 0;
    }
}
