namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
///     Result of GetProbeConfigCmdParams (0xEB 181 1|2): status, bus address, retries, timeout
///     (the layout of SetProbeConfigCmdParams).
/// </summary>
public class GetProbeConfigCmdResult : EECmdResultBase
{
	public byte BusAddr { get; private set; }

	public byte NrOfRetries { get; private set; }

	public ushort TimeoutMs { get; private set; }

	internal override int? CheckMinDataLength => 5;

	internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
	{
		BusAddr = Data[1];
		NrOfRetries = Data[2];
		TimeoutMs = DataTypeConverter.ByteConverter.ToUInt16(Data, 3, reverseByteOrder);
	}
}
