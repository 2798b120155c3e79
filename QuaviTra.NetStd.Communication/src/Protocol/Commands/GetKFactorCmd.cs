/*
 * Reads the K factor: a constant request and a reply holding one float after a leading byte.
 */
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

public class GetKFactorCmdParams : EECmd0xEBParamBase
{
	/// <summary>
	///     Constructor
	/// </summary>
	public GetKFactorCmdParams()
		: base(0x00, 0x05, 0x00)
	{
	}
}

public class GetKFactorCmdResult : EECmdResultBase
{
	public float KFactor { get; private set; }

	/// <summary>
	/// 5 = 1 leading byte + a 4-byte float.
	/// </summary>
	internal override int? CheckMinDataLength => 5;

	internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
	{
		KFactor = ByteConverter.ToFloat(Data, 1, reverseByteOrder);
	}
}
