/*
 * Maps the code byte at Data[1] of a device reply to a CANopen bit rate in bit/s; byte 0 is
 * skipped.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Commands;

public class GetCANopenBaudrateCmdResult : EECmdResultBase
{
	public int Baudrate { get; private set; }


	internal override int? CheckMinDataLength => 2;

	internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
	{
		// A code that matches no case leaves Baudrate unchanged, which is 0 on a new instance.
		switch (Data[1])
		{
			case 0x01: Baudrate = 10000;
				break;

			case 0x02: Baudrate = 20000;
				break;

			case 0x03: Baudrate = 40000;
				break;

			case 0x04: Baudrate = 50000;
				break;

			case 0x05: Baudrate = 125000;
				break;

			case 0x06: Baudrate = 250000;
				break;

			case 0x07: Baudrate = 500000;
				break;

			case 0x08: Baudrate = 800000;
				break;

			case 0x09: Baudrate = 1000000;
				break;

			// 0x0A yields 0, the inverse of SetCANopenBaudrateCmdParams mapping a rate of 0 to
			// 0x0A.
			case 0x0A: Baudrate = 0;
				break;
		}
	}
}
