using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
///     Get max wireless idle time parameter
/// </summary>
public class GetWirelessMaxIdleTimeCmdParams : EECmd0xEBParamBase
{
	/// <summary>
	/// Option 0x00 in the 0x0B/0xD0 group, where GetWirelessMACCmdParams uses 0x0100. The answer is
	/// a ushort at offset 1, so the idle time is limited to 0..65535 seconds and three bytes are
	/// required.
	/// </summary>
	public GetWirelessMaxIdleTimeCmdParams()
		: base(0x0B, 0xD0, 0x00)
	{
	}
}

/// <summary>
///     Represents the result of the 'get wireless max idle time' command.
/// </summary>
public class GetWirelessMaxIdleTimeCmdResult : EECmdResultBase
{
	/// <summary>
	///     Max. wireless idle time in second
	/// </summary>
	public ushort MaxIdleTimeSec { get; private set; }

	/// <summary>
	///     Gets a minimum length of result data.
	/// </summary>
	internal override int? CheckMinDataLength => 3;

	/// <summary>
	///     Abstract method, interprets the device answer which is located in Data member.
	/// </summary>
	/// <param name="reverseByteOrder"> Values are received with big endian byte ordering, else false [optional, default=true].</param>
	internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
	{
		// Interpretation the result
		// Offset of the result values depends onto the command code.
		MaxIdleTimeSec = ByteConverter.ToUInt16(Data, 1, reverseByteOrder);
	}
}
