namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
///     Get the measurement Configuration of the device
/// </summary>
public class GetDataPointConfigCmdParams : EECmd0xEBParamBase
{
	/// <summary>
	///     Get the measurement Configuration of the device
	/// </summary>
	public GetDataPointConfigCmdParams(byte dpIdx, ConfigStorageType storage)
		: base(0x0B, 0xB5, (uint)(storage == ConfigStorageType.Current ? 0x101 : 0x102), dpIdx, true)
	{
	}
}
