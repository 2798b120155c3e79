namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Convert.ToByte throws OverflowException outside 0..255. The 1-4 range of lineNr is not checked
/// here.
/// </summary>
public class GetDisplayLinePrecisionCmdParams : EECmd0xEBParamBase<GetDisplayLinePrecisionCmdResult>
{
	// result: GetDisplayLinePrecisionCmdResult

	/// <summary>
	///     Constructor
	/// </summary>
	/// <param name="lineNr">range: 1-4 of display</param>
	public GetDisplayLinePrecisionCmdParams(int lineNr)
		: base(7, 4, 0x0600, Convert.ToByte(lineNr))
	{
	}
}

public class GetDisplayLinePrecisionCmdResult : EECmdResultBase
{
	public int Precision { get; private set; }

	internal override int? CheckMinDataLength => 2;

	internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
	{
		//numbers of digits right of decimal point
		Precision = Data[1];
	}
}
