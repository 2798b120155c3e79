/*
 * Reads the pipe cross section in mm² as one float, from either current or factory settings.
 */
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Shares 0x0058 with GetPipeDiameterCmdParams, and the 0x20 bit tells the two apart, so
/// factoryData true sends 0x30 and false sends 0x20.
/// </summary>
public class GetPipeCrossSectionCmdParams : EECmd0xEBParamBase<GetPipeCrossSectionCmdResult>
{
	/// <summary>
	///     Constructor
	/// </summary>
	/// <param name="factoryData">Factory settings (actual value + flag FACTORY_CALIB_DATA)</param>
	public GetPipeCrossSectionCmdParams(bool factoryData = false)
		: base(0x03,
			0x0058,
			(uint)(factoryData ? 0x10 + 0x20 : 0x20), // factory bit + current bit
			0, true)
	{
	}
}

public class GetPipeCrossSectionCmdResult : EECmdResultBase
{
	public float PipeCrossSectionMm2 { get; private set; }

	internal override int? CheckMinDataLength => 5;

	internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
	{
		PipeCrossSectionMm2 = ByteConverter.ToFloat(Data, 1, reverseByteOrder);
	}
}
