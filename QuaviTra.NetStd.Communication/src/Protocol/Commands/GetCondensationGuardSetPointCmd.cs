/*
 * Request and reply parser for reading the condensation guard set point, a single float.
 */
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

public class GetCondensationGuardSetPointCmdParams : EECmd0xEBParamBase
{
	public GetCondensationGuardSetPointCmdParams()
		: base(
			8, 1, 131073, 0, true)
	{
	}
}

public class GetCondensationGuardSetPointCmdResult : EECmdResultBase
{
	public float SetPoint { get; private set; }


	/// <summary>
	/// 5 = one leading byte plus the 4-byte float read from offset 1.
	/// </summary>
	internal override int? CheckMinDataLength => 5;


	internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
	{
		SetPoint = ByteConverter.ToFloat(Data, 1, reverseByteOrder);
	}
}
