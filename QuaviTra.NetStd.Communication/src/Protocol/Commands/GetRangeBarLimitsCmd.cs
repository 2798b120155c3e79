using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
///     Parameter class for <see cref="ECommandID.GetRangeBarLimits" /> command.
/// </summary>
public class GetRangeBarLimitsCmdParams : EECmd0xEBParamBase
{
	/// <summary>
	///     Constructor
	/// </summary>
	/// <param name="index">One-indexed ordinal of the range bar limits to retrieve. Range is 1-4.</param>
	public GetRangeBarLimitsCmdParams(int index)
		: base(0x07, 0x04, 0x0500, Convert.ToByte(index))
	{
	}
}

/// <summary>
///     Result class for <see cref="ECommandID.GetRangeBarLimits" /> command.
/// </summary>
public class GetRangeBarLimitsCmdResult : EECmdResultBase
{
	public float LowerLimit { get; private set; }
	public float UpperLimit { get; private set; }


	/// <summary>
	/// Lower limit at offset 1 and upper limit at offset 5 end at byte 8.
	/// </summary>
	internal override int? CheckMinDataLength => 9;


	/// <summary>
	/// The index passed to the constructor goes through Convert.ToByte unchecked against 1-4.
	/// </summary>
	internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
	{
		LowerLimit = ByteConverter.ToFloat(Data, 1, reverseByteOrder);
		UpperLimit = ByteConverter.ToFloat(Data, 5, reverseByteOrder);
	}
}
