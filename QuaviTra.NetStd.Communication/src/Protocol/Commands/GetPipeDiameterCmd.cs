/*
 * Reads the pipe diameter in mm as one float, either the current or the factory value.
 */
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// factoryData true sends 0x10 and false sends 0x00; without the 0x20 bit that the cross section
/// request adds, the same 0x0058 selects the diameter.
/// </summary>
public class GetPipeDiameterCmdParams : EECmd0xEBParamBase<GetPipeDiameterCmdResult>
{
	/// <summary>
	///     Constructor
	/// </summary>
	/// <param name="factoryData">Factory settings (actual value + flag FACTORY_CALIB_DATA)</param>
	public GetPipeDiameterCmdParams(bool factoryData = false)
		: base(0x03,
			0x0058,
			(uint)(factoryData ? 0x10 : 0x00),
			0, true)
	{
	}
}

public class GetPipeDiameterCmdResult : EECmdResultBase
{
	public float PipeDiameterMm { get; private set; }

	internal override int? CheckMinDataLength => 5;

	internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
	{
		PipeDiameterMm = ByteConverter.ToFloat(Data, 1, reverseByteOrder);
	}
}
