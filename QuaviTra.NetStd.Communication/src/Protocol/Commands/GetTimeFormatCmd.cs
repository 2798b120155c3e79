/*
 * Reads the time format; the constant request differs from GetDateFormatCmdParams only in 0x0300
 * versus 0x0200, and the parser keeps the raw byte at Data[1].
 */
namespace QuaviTra.NetStd.Communication.Protocol.Commands;

public class GetTimeFormatCmdParams : EECmd0xEBParamBase
{
	/// <summary>
	///     Get the time format
	/// </summary>
	public GetTimeFormatCmdParams()
		: base(0x07, 0x04, 0x0300)
	{
	}
}

public class GetTimeFormatCmdResult : EECmdResultBase
{
	public byte TimeFormat { get; private set; }

	internal override int? CheckMinDataLength => 2;

	internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
	{
		TimeFormat = Data[1];
	}
}
