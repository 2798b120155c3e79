using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
///     Sets the BACnet Device ID
/// </summary>
public class SetBACnetDeviceIDCmdParams : EECmd0xEBParamBase
{
	/// <summary>
	///     Constructor
	/// </summary>
	/// <param name="deviceID">BACnet Device ID.</param>
	public SetBACnetDeviceIDCmdParams(uint deviceID)
		: base(0x0B, 0xB6, 0x00, 0, false)
	{
		// The whole uint is written as 4 bytes. deviceID is not range-checked here.
		byte[] data = new byte[4];
		ByteConverter.CopyToArray(deviceID, data, 0);
		AddPayload(data);
	}
}
