using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
///     Sets the set point in for target point temperature in ARC device.
/// </summary>
public class SetCondensationGuardSetPointCmdParams : EECmd0xEBParamBase
{
	/// <summary>
	///     Constructor
	/// </summary>
	/// <param name="humidity">Humidity value in percent [%rH]</param>
	public SetCondensationGuardSetPointCmdParams(float humidity)
		: base(8, 1, 0x020001, 0, false)
	{
		// One 4-byte float. The option 0x020001 equals the 131073 used by
		// GetCondensationGuardSetPointCmdParams.
		byte[] data = new byte[4];
		ByteConverter.CopyToArray(humidity, data, 0);
		AddPayload(data);
	}
}
