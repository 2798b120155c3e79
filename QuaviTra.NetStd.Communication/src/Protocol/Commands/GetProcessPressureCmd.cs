using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
///     Parameter of the command 'get process pressure'
/// </summary>
public class GetProcessPressureCmdParams : EECmd0xEBParamBase
{
	/// <summary>
	///     Constructor
	/// </summary>
	public GetProcessPressureCmdParams()
		: base(0x00, 0x02, 0x020400)
	{
	}
}

/// <summary>
///     Represents the result of the 'get process pressure' command.
/// </summary>
public class GetProcessPressureCmdResult : EECmdResultBase
{
	/// <summary>
	///     Process pressure value in mbar.
	///     Valid range is greater than zero and below SET_MAX_ABS_PRESSURE_VALUE.
	/// </summary>
	public float PresMbar { get; private set; }

	/// <summary>
	///     Gets a minimum length of result data.
	/// </summary>
	internal override int? CheckMinDataLength => 5;

	/// <summary>
	///     Abstract method, interprets the device answer which is located in Data member.
	/// </summary>
	/// <param name="reverseByteOrder"> Values are received with big endian byte ordering, else false [optional, default=true].</param>
	internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
	{
		// Interpretation the result
		// Offset of the result values depends onto the command code.
		PresMbar = ByteConverter.ToFloat(Data, 1, reverseByteOrder);
	}
}
