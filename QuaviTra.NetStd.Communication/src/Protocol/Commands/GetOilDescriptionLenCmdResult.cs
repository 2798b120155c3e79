using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command result container for command 'Get oil description length'
/// </summary>
public class GetOilDescriptionLenCmdResult : EECmdResultBase
{
    /// <summary>Max length of oil description string</summary>
    public int MaxLength { get; private set; }

    /// <summary>
    /// The reply is a single byte, so the reported maximum length is 0..255.
    /// </summary>
    internal override int? CheckMinDataLength => 1;

    internal override void InterpretResult(
        bool reverseByteOrder,
        IEECmdConverters cmdConv,
        IEECommandParameter cmdParams)
    {
        MaxLength = Data[0];
    }
}
