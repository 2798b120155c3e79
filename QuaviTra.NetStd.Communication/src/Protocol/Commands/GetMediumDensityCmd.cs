/*
 * Reads the medium density as a single float; the request carries no index or payload.
 */
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

public class GetMediumDensityCmdParams : EECmd0xEBParamBase
{
	// result: GetMediumDensityCmdResult
	/// <summary>
	///     Constructor
	/// </summary>
	public GetMediumDensityCmdParams()
		: base(0x00, 0x05, 0x0100)
	{
	}
}

public class GetMediumDensityCmdResult : EECmdResultBase
{
	public float MediumDensity { get; private set; }

	internal override int? CheckMinDataLength => 5;

	/// <summary>
	/// The float starts at offset 1, after the leading byte, hence the minimum length of 5.
	/// </summary>
	internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
	{
		MediumDensity = ByteConverter.ToFloat(Data, 1, reverseByteOrder);
	}
}
