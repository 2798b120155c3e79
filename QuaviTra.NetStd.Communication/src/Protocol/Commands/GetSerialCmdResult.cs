using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command result container for command 'Get serial'
/// </summary>
public class GetSerialCmdResult : EECmdResultBase
{
    /// <summary>
    /// Serial number string, which was returned by the target system/device
    /// </summary>
    public string Serial { get; private set; }

    /// <summary>
    /// No minimum length is required, so an empty reply reaches the string extraction.
    /// </summary>
    internal override void InterpretResult(
        bool reverseByteOrder,
        IEECmdConverters cmdConv,
        IEECommandParameter cmdParams)
    {
        Serial =
            StringHelper.ExtractStringContent(Data);
    }
}
