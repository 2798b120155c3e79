using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
///     Sets parameter of the ARC (Anti Condensation Regulator) to the non-volatile memory.
/// </summary>
public class SetCondensationGuardParameterCmdParams : EECmd0xEBParamBase
{
	/// <summary>
	///     Constructor
	/// </summary>
	/// <param name="bakeOutTemperature">Bake out temperature in celsius [°C].</param>
	/// <param name="bakeOutHoldTime">Temperature maintenance of the bakeout in minutes [min].</param>
	/// <param name="interval">ARC interval in minutes [min].</param>
	/// <param name="freezeTime">ARC freeze time in minutes [min] .</param>
	public SetCondensationGuardParameterCmdParams(float bakeOutTemperature, uint bakeOutHoldTime, uint interval, uint freezeTime)
		: base(8, 1, 0x020101, 0, false)
	{
		// Same field order as GetCondensationGuardParameterCmdResult decodes from offset 1:
		// temperature, hold time, interval, freeze time. The option 0x020101 equals that read's
		// 131329.
		byte[] data = new byte[16];
		ByteConverter.CopyToArray(bakeOutTemperature, data, 0);
		ByteConverter.CopyToArray(bakeOutHoldTime, data, 4);
		ByteConverter.CopyToArray(interval, data, 8);
		ByteConverter.CopyToArray(freezeTime, data, 12);
		AddPayload(data);
	}
}
