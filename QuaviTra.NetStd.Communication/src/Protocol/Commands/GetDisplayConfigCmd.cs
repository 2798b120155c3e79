using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
///     Parameter class for <see cref="ECommandID.GetDisplayConfig" /> command.
/// </summary>
public class GetDisplayConfigCmdParams : EECmd0xEBParamBase
{
	/// <summary>
	///     Get the display configuration of the device
	/// </summary>
	public GetDisplayConfigCmdParams()
		: base(7, 5, 256)
	{
	}
}

public class GetDisplayConfigCmdResult : EECmdResultBase
{
	public bool Active { get; private set; }


	/// <summary>
	/// Data[0] is not read; the value is Data[1].
	/// </summary>
	internal override int? CheckMinDataLength => 2;


	internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
	{
		// Any non-zero byte counts as active, not only 1.
		Active = Data[1] != 0;
	}
}
