/*
 * Defines the request and the reply parser for reading four condensation guard parameters. The
 * request is built from constants only. The reply packs one float and three uints back to back
 * after a leading byte, decoded with the byte order the caller passes in.
 */
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

public class GetCondensationGuardParameterCmdParams : EECmd0xEBParamBase
{
	public GetCondensationGuardParameterCmdParams()
		: base(
			8, 1, 131329, 0, true)
	{
	}
}

public class GetCondensationGuardParameterCmdResult : EECmdResultBase
{
	public float BakeOutTemperature { get; private set; }
	public uint BakeOutHoldTime { get; private set; }
	public uint Interval { get; private set; }
	public uint FreezeTime { get; private set; }


	/// <summary>
	/// 17 = 1 leading byte + 4 values × 4 bytes.
	/// </summary>
	internal override int? CheckMinDataLength => 17;


	internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
	{
		BakeOutTemperature = ByteConverter.ToFloat(Data, 1, reverseByteOrder);
		BakeOutHoldTime = ByteConverter.ToUInt32(Data, 5, reverseByteOrder);
		Interval = ByteConverter.ToUInt32(Data, 9, reverseByteOrder);
		FreezeTime = ByteConverter.ToUInt32(Data, 13, reverseByteOrder);
	}
}
