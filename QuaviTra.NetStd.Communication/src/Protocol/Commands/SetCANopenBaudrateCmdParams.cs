namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
///     Sets the CANopen Baudrate
/// </summary>
public class SetCANopenBaudrateCmdParams : EECmd0xEBParamBase
{
	/// <summary>
	///     Constructor
	/// </summary>
	/// <param name="baudRate">Baudrate in bit/sec.</param>
	/// <exception cref="System.ArgumentOutOfRangeException">
	///     Thrown in case the given
	///     CANopen Baud rate is not from the range permitted by the device.
	///     Valid range: [0; 10000; 20000; 40000; 50000; 125000; 250000; 500000; 800000; 1000000]
	/// </exception>
	public SetCANopenBaudrateCmdParams(int baudRate)
		: base(0x0B, 0xBC, 0x0400, 0, false)
	{
		// The initial 0x0A is overwritten on every accepted path, and the default throws instead.
		byte parameter = 0x0A;
		// Cases are bit rates in hex, for example 0x02710 = 10000, 0x1E848 = 125000, 0x0C3500 =
		// 800000 and 0x0F4240 = 1000000. Codes must match the GetCANopenBaudrateCmdResult table.
		switch (baudRate)
		{
			case 0x00:
				parameter = 0x0A;
				break;
			case 0x02710:
				parameter = 0x01;
				break;
			case 0x04E20:
				parameter = 0x02;
				break;
			case 0x09C40:
				parameter = 0x03;
				break;
			case 0x0C350:
				parameter = 0x04;
				break;
			case 0x1E848:
				parameter = 0x05;
				break;
			case 0x3D090:
				parameter = 0x06;
				break;
			case 0x7A120:
				parameter = 0x07;
				break;
			case 0x0C3500:
				parameter = 0x08;
				break;
			case 0x0F4240:
				parameter = 0x09;
				break;
			default:
				throw new ArgumentOutOfRangeException(nameof(baudRate));
		}

		AddPayload(new[] { parameter });
	}
}
