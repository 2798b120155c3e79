namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
///     Parameter class for <see cref="ECommandID.GetRangeBarState" /> command.
/// </summary>
public class GetRangeBarStateCmdParams : EECmd0xEBParamBase
{
	/// <summary>
	///     Constructor
	/// </summary>
	public GetRangeBarStateCmdParams()
		: base(0x07, 0x04, 0x0400)
	{
	}
}

/// <summary>
///     Result class for <see cref="ECommandID.GetRangeBarState" /> command.
/// </summary>
public class GetRangeBarStateCmdResult : EECmdResultBase
{
	/// <summary>
	/// 0x07/0x04 options in these files: 0x0100 status bar, 0x0200 date, 0x0300 time, 0x0400 range
	/// bar state, 0x0500 limits, 0x0600 line precision.
	/// </summary>
	public bool IsOn { get; private set; }


	internal override int? CheckMinDataLength => 2;


	internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
	{
		// Any non-zero byte means on.
		IsOn = Data[1] != 0;
	}
}
