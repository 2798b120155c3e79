/*
 * Reads the minimum and maximum of the laminar flow state range for one measurand index.
 */
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Convert.ToUInt16 throws OverflowException for a negative index or one above 65535, before any
/// request exists.
/// </summary>
public class GetLaminarFlowStateRangeCmdParams : EECmd0xEBParamBase
{
	/// <param name="measurandIndex">
	///     0..4: quantity flow rate<br />
	///     1..4: quantity velocity
	/// </param>
	public GetLaminarFlowStateRangeCmdParams(int measurandIndex)
		: base(3, Convert.ToUInt16(measurandIndex), 0xFF02)
	{
	}
}

public class GetLaminarFlowStateRangeCmdResult : EECmdResultBase
{
	public float Min { get; private set; }
	public float Max { get; private set; }

	internal override int? CheckMinDataLength => 9;

	/// <summary>
	/// Min is the float at offset 1 and Max the float at offset 5.
	/// </summary>
	internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
	{
		Min = ByteConverter.ToFloat(Data, 1, reverseByteOrder);
		Max = ByteConverter.ToFloat(Data, 5, reverseByteOrder);
	}
}
