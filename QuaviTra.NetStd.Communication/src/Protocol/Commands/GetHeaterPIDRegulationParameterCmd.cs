using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
///     Parameter class for <see cref="ECommandID.GetHeaterPIDRegulationParameter" /> command.
/// </summary>
public class GetHeaterPIDRegulationParameterCmdParams : EECmd0xEBParamBase<GetHeaterPIDRegulationParameterCmdResult>
{
	/// <summary>
	/// 258 is 0x0102.
	/// </summary>
	public GetHeaterPIDRegulationParameterCmdParams()
		: base(8, 2, 258, 0, true)
	{
	}
}

/// <summary>
///     Result class for <see cref="ECommandID.GetHeaterPIDRegulationParameter" /> command.
/// </summary>
public class GetHeaterPIDRegulationParameterCmdResult : EECmdResultBase
{
	public float P { get; private set; }
	public float I { get; private set; }
	public float D { get; private set; }


	/// <summary>
	/// 13 bytes is the status byte plus three 4-byte floats at offsets 1, 5 and 9.
	/// </summary>
	internal override int? CheckMinDataLength => 13;


	internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
	{
		// Each float is read in the byte order given by reverseByteOrder, so D ends at byte 12.
		P = ByteConverter.ToFloat(Data, 1, reverseByteOrder);
		I = ByteConverter.ToFloat(Data, 5, reverseByteOrder);
		D = ByteConverter.ToFloat(Data, 9, reverseByteOrder);
	}
}
