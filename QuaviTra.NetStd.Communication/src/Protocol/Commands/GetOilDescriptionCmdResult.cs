using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command result container for command 'Get oil description'
/// </summary>
public class GetOilDescriptionCmdResult : EECmdResultBase
{
    /// <summary>Oil description string</summary>
    public string OilDescription { get; private set; }

    /// <summary>
    /// The reply needs no minimum length, so an empty reply goes to the string extraction as is.
    /// </summary>
    internal override void InterpretResult(
        bool reverseByteOrder,
        IEECmdConverters cmdConv,
        IEECommandParameter cmdParams)
    {
        OilDescription = StringHelper.ExtractStringContent(Data);
    }
}
