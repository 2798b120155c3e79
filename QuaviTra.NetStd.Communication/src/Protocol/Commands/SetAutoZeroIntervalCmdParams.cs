using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
///     Sets the auto zero interval
/// </summary>
public class SetAutoZeroIntervalCmdParams : EECmd0xEBParamBase
{
	/// <summary>
	///     Constructor
	/// </summary>
	/// <param name="intervalMinutes">Interval in minutes [min].</param>
	public SetAutoZeroIntervalCmdParams(uint intervalMinutes)
		: base(0x02, 0x6B, 0x0200, 0, false)
	{
		// Four-byte uint. The 0x02/0x6B group also holds auto zero mode at 0x0100.
		byte[] data = new byte[4];
		ByteConverter.CopyToArray(intervalMinutes, data, 0);
		AddPayload(data);
	}
}
