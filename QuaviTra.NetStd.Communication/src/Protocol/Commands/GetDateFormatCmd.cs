/*
 * Reads the date format; the parser copies the raw byte at Data[1] without mapping it to any named
 * format.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Commands;

public class GetDateFormatCmdParams : EECmd0xEBParamBase
{
	/// <summary>
	///     Get the Date format
	/// </summary>
	public GetDateFormatCmdParams() : base(0x07, 0x04, 0x0200)
	{
	}
}

public class GetDateFormatCmdResult : EECmdResultBase
{
	public byte DateFormat { get; private set; }

	/// <summary>
	/// Length 2 covers the single read at index 1.
	/// </summary>
	internal override int? CheckMinDataLength => 2;

	internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
	{
		DateFormat = Data[1];
	}
}
