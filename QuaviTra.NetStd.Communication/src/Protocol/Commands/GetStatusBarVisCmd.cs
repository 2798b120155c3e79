/*
 * Reads status bar visibility as the raw byte at Data[1], unlike the boolean display results, so
 * every byte value passes through unchanged.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Commands;

public class GetStatusBarVisCmdParams : EECmd0xEBParamBase
{
	public GetStatusBarVisCmdParams()
		: base(0x07, 0x04, 0x0100)
	{
	}
}

public class GetStatusBarVisCmdResult : EECmdResultBase
{
	public byte Visibility { get; private set; }

	internal override int? CheckMinDataLength => 2;

	internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
	{
		Visibility = Data[1];
	}
}
