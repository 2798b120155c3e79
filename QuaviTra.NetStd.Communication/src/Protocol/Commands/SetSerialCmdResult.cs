namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command result container for command 'Set serial'
/// </summary>
public class SetSerialCmdResult : EECmdResultBase
{
    /// <summary>
    /// Maximum length of serial-string, which could be provided with <see cref="SetSerialCmdParams"/>
    /// </summary>
    public int MaxLength { get; private set; }

    internal override int? CheckMinDataLength => 1;

    internal override void InterpretResult(
        bool reverseByteOrder,
        IEECmdConverters cmdConv,
        IEECommandParameter cmdParams)
    {
        // A single byte, so the maximum length is 0..255.
        MaxLength = Data[0];
    }
}
