/*
 * Reads two filter limit floats with a request made only of constants.
 */
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

public class GetFilterLimitCmdParams : EECmd0xEBParamBase
{
	// result: GetFilterLimitCmdResult
	/// <summary>
	///     Constructor
	/// </summary>
	public GetFilterLimitCmdParams()
		: base(3, 37, 0x0400)
	{
	}
}

public class GetFilterLimitCmdResult : EECmdResultBase
{
	public float FilterChangeValue { get; private set; }
	public float FilterNewValue { get; private set; }

	internal override int? CheckMinDataLength => 9;

	/// <summary>
	/// The new value comes first at offset 1 and the change value at offset 5, the reverse of the
	/// property order; both use the caller's byte order.
	/// </summary>
	internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
	{
		FilterNewValue = ByteConverter.ToFloat(Data, 1, reverseByteOrder);
		FilterChangeValue = ByteConverter.ToFloat(Data, 5, reverseByteOrder);
	}
}
