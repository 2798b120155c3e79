namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// 0x5E 94
/// EE31 AirPressure Resultcmd Class
/// </summary>
public class GetAirPressureCmdResult : EECmdResultBase
{
    /// <summary>
    /// Air pressure in mBar
    /// </summary>
    public float AirPressureMbar { get; private set; }

    /// <summary>
    /// The reply must hold at least one 4-byte float.
    /// </summary>
    internal override int? CheckMinDataLength => 4;

    internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
    {
        // Only the first four bytes are read. reverseByteOrder decides their order.
        AirPressureMbar = DataTypeConverter.ByteConverter.ToFloat(Data, 0, reverseByteOrder);
    }
}
