namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
///     Parameter of the command 'Get Status Indication'
/// </summary>
public class GetStatusIndicationCmdParams : EECmd0xEBParamBase
{
	/// <summary>
	///     Constructor
	/// </summary>
	public GetStatusIndicationCmdParams()
		: base(0x0D, 0x00, 0x020000)
	{
	}
}

/// <summary>
///     Represents the result of the 'Get Status Indication' command.
/// </summary>
public class GetStatusIndicationCmdResult : EECmdResultBase
{
	/// <summary>
	///     Status indication is on
	///     When status indication is on in exception cases (e.g. flow rate above upper flow rate limit in laminar flow devices)
	///     system switches onto parameter 'Gas Value 3'. This mode is dispayed inside the GasValueBar by switch on the red light
	///     symbol..
	///     Caution: In case of not 'laminar flow devices' this parameter will be alsways false
	/// </summary>
	public bool IsOn { get; private set; }

	/// <summary>
	///     Gets a minimum length of result data.
	/// </summary>
	internal override int? CheckMinDataLength => 2;

	/// <summary>
	///     Abstract method, interprets the device answer which is located in Data member.
	/// </summary>
	/// <param name="reverseByteOrder"> Values are received with big endian byte ordering, else false [optional, default=true].</param>
	internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
	{
		// Interpretation the result
		// Offset of the result values depends onto the command code.
		IsOn = Convert.ToBoolean(Data[1]);
	}
}
