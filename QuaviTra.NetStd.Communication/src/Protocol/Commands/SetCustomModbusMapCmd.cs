using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
///     Parameter class for <see cref="ECommandID.SetCustomModbusMap" /> command.
/// </summary>
public class SetCustomModbusMapCmdParams : EECmd0xEBParamBase
{
	/// <summary>
	///     Constructor
	/// </summary>
	public SetCustomModbusMapCmdParams(byte index, ushort register)
		: base(11, 181, 768, index, false)
	{
		// The register is written as 2 bytes, matching the ushort GetCustomModbusMapCmdResult
		// decodes at offset 1.
		byte[] data = new byte[2];
		ByteConverter.CopyToArray(register, data, 0);
		AddPayload(data);
	}
}
