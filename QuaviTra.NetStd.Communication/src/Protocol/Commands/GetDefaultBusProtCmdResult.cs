namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command result container for command 'Get default bus protocol'
/// </summary>
public class GetDefaultBusProtCmdResult : EECmdResultBase
{
    /// <summary>Returned protocol type, returns <see cref="BusProtocolType.INVALID"/>
    /// if no valid protocol was returned by the device</summary>
    public BusProtocolType ProtocolType { get; private set; }
        = BusProtocolType.INVALID;

    internal override int? CheckMinDataLength => 1;

    internal override void InterpretResult(
        bool reverseByteOrder,
        IEECmdConverters cmdConv,
        IEECommandParameter cmdParams)
    {
        // Unknown codes keep INVALID instead of becoming an undefined enum value.
        if (Enum.IsDefined(typeof(BusProtocolType), Data[0]))
            ProtocolType = (BusProtocolType)Data[0];
    }
}
