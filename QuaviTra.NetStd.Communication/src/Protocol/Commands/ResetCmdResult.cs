using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command result container for command 'Reset'
/// </summary>
public class ResetCmdResult : EECmdResultBase
{
    /// <summary>
    /// Expected waiting time between now end continuing communication with the device in ms
    /// </summary>
    public int WaitingTimeMs { get; private set; }

    /// <summary>
    /// Byte 0 must be present. The waiting time in bytes 1..2 is optional.
    /// </summary>
    internal override int? CheckMinDataLength => 1;

    internal override void InterpretResult(
        bool reverseByteOrder,
        IEECmdConverters cmdConv,
        IEECommandParameter cmdParams)
    {
        // Two bytes are read from offset 1, so at least 3 bytes are needed. Shorter replies leave
        // WaitingTimeMs at 0.
        if (Data.Length > 2)
        {
            ushort sec = ByteConverter.ToUInt16(Data, 1, reverseByteOrder);
            // The raw value is multiplied by 100: a raw 25 gives 2500 ms.
            WaitingTimeMs = sec * 100;
        }
    }
}
