using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
///     Parameter class for <see cref="ECommandID.SetArcParameter" /> command.
/// </summary>
public class SetArcParameterCmdParams : EECmd0xEBParamBase
{
	/// <summary>
	///     Constructor
	/// </summary>
	/// <param name="bakeOutTemperature">Bake out temperature in celsius [°C].</param>
	/// <param name="bakeOutHoldTime">Temperature maintenance of the bakeout in minutes [min].</param>
	/// <param name="interval">ARC interval in minutes [min].</param>
	/// <param name="freezeTime">ARC freeze time in minutes [min] .</param>
	public SetArcParameterCmdParams(float bakeOutTemperature, uint bakeOutHoldTime, uint interval, uint freezeTime)
		: base(8, 1, 0x010001, 0, false)
	{
		// Float temperature followed by three uints, each 4 bytes at 0, 4, 8 and 12. The layout
		// matches SetCondensationGuardParameterCmdParams, but the option here is 0x010001, not
		// 0x020101.
		byte[] data = new byte[16];
		ByteConverter.CopyToArray(bakeOutTemperature, data, 0);
		ByteConverter.CopyToArray(bakeOutHoldTime, data, 4);
		ByteConverter.CopyToArray(interval, data, 8);
		ByteConverter.CopyToArray(freezeTime, data, 12);
		AddPayload(data);
	}
}
