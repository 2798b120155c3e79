namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
///     Parameter class for the 'get sensor discovery' command.
/// </summary>
public class GetSensorDiscoveryCmdParams : EECmd0xEBParamBase
{
	/// <summary>
	///     Constructor
	/// </summary>
	public GetSensorDiscoveryCmdParams()
		: base(11, 181, 0x0200)
	{
	}
}

/// <summary>
///     Result class for the 'get sensor discovery' command.
/// </summary>
public class GetSensorDiscoveryCmdResult : EECmdResultBase
{
	/// <summary>
	/// Shares 0x0B/0xB5 (11/181) with the probe, data point and custom Modbus map requests, using
	/// option 0x0200.
	/// </summary>
	public bool DiscoveryOn { get; private set; }


	internal override int? CheckMinDataLength => 2;


	internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
	{
		// Any non-zero byte means discovery is on.
		DiscoveryOn = Data[1] != 0;
	}
}
