using System.Diagnostics.CodeAnalysis;
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command parameter container for command 'Set RTC'
/// </summary>
[SuppressMessage("ReSharper", "InconsistentNaming")]
public class SetRTCCmdParams : EECmdParamBase
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="dateTimeOffset">Date / time with offset</param>
    /// <param name="daylightSavingMode">Daylight saving mode</param>
    public SetRTCCmdParams(
        DateTimeOffset dateTimeOffset, byte daylightSavingMode) 
        : base(36)
    {
        // The daylight saving mode is sent unchanged in byte 13, so only 0, 1 and 2 pass.
        if (daylightSavingMode > 2) throw
            new ArgumentOutOfRangeException(
                nameof(daylightSavingMode),
                "Only values 0, 1 and 2 are allowed");

        // 14 bytes: flag, mode, hour, minute, second, day, month, year (2 bytes), UTC offset in
        // seconds (4 bytes), DST mode.
        CmdData = new byte[14];
        CmdData[0] = 1; // <-- Set ==> true
        CmdData[1] = 0; // <-- Mode --> RTC-date/time is an offset (not UTC)

        // DateTime...
        CmdData[2] = (byte)dateTimeOffset.Hour;
        // DateTimeOffset parts are the clock time at its own offset, not converted to UTC.
        CmdData[3] = (byte)dateTimeOffset.Minute;
        CmdData[4] = (byte)dateTimeOffset.Second;
        CmdData[5] = (byte)dateTimeOffset.Day;
        CmdData[6] = (byte)dateTimeOffset.Month;            
        // Year fits a ushort, 1..9999.
        ByteConverter.CopyToArray((ushort)dateTimeOffset.Year, CmdData, 7);
        // Offset in whole seconds: +02:00 gives 7200 and -05:30 gives -19800.
        ByteConverter.CopyToArray(
            (int)dateTimeOffset.Offset.TotalSeconds, 
            CmdData, 9);

        // Daylight saving mode...
        CmdData[13] = daylightSavingMode;
    }
}
