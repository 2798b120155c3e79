using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
///     Parameter of the command 'get referens temperature and pressure'
/// </summary>
public class GetRefTempAndPressureCmdParams : EECmd0xEBParamBase
{
	/// <summary>
	///     Constructor
	/// </summary>
	public GetRefTempAndPressureCmdParams()
		: base(0x00, 0x02, 0x020100)
	{
	}
}

/// <summary>
///     Represents the result of the 'get referens temperature and pressure' command.
/// </summary>
public class GetRefTempAndPressureCmdResult : EECmdResultBase
{
	/// <summary>
	///     Temperature in °C.
	///     Valid range is from SET_MIN_REF_TEMPERATURE_VALUE' to 'SET_MAX_REF_TEMPERATURE_VALUE'.
	///     Reference temperature is used for engineering of normal volumental flow.
	///     Default value is DEFAULT_REF_TEMPERATURE_VALUE.
	/// </summary>
	public float TempC { get; private set; }

	/// <summary>
	///     Pressure in mbar.
	///     Valid range is greater than zero and below SET_MAX_ABS_PRESSURE_VALUE.
	///     Reference pressure is used for engineering of normal volumental flow
	///     Default value is DEFAULT_REF_PRESSURE_VALUE.
	/// </summary>
	public float PresMbar { get; private set; }

	/// <summary>
	///     Gets a minimum length of result data.
	/// </summary>
	internal override int? CheckMinDataLength => 9;

	/// <summary>
	///     Abstract method, interprets the device answer which is located in Data member.
	/// </summary>
	/// <param name="reverseByteOrder"> Values are received with big endian byte ordering, else false [optional, default=true].</param>
	internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
	{
		// Interpretation the result
		// Offset of the result values depends onto the command code.
		TempC = ByteConverter.ToFloat(Data, 1, reverseByteOrder);
		// The pressure float follows the temperature float at offset 5, so bytes 5 to 8 are why
		// CheckMinDataLength is 9. This request uses option 0x020100 in the 0x00/0x02 group, where
		// process pressure uses 0x020400, and both decode with the same reverseByteOrder flag.
		PresMbar = ByteConverter.ToFloat(Data, 5, reverseByteOrder);
	}
}
