/*
 * Sends an area cross section in mm² as a 4-byte float payload added to the request through
 * AddPayload.
 */
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

public class SetAreaCrossSectionCmdParams : EECmd0xEBParamBase
{
	/// <summary>
	///     Constructor
	/// </summary>
	/// <param name="areaCrossSection">Area cross section [mm²]</param>
	public SetAreaCrossSectionCmdParams(float areaCrossSection)
		: base(0, 5, 0x0200, 0, false)
	{
		// A buffer size of 4 fits one float written at offset 0.
		byte[] data = new byte[4];
		ByteConverter.CopyToArray(areaCrossSection, data, 0);
		AddPayload(data);
	}
}
