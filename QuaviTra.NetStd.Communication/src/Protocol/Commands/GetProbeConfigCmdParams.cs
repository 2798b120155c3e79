namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
///     Get the measurement Configuration of the device
/// </summary>
public class GetProbeConfigCmdParams : EECmd0xEBParamBase
{
	/// <summary>
	///     Get the measurement Configuration of the device
	/// </summary>
	public GetProbeConfigCmdParams(byte probeIdx, ConfigStorageType storage)
		: base(0x0B, 0xB5, (uint)(storage == ConfigStorageType.Current ? 0x01 : 0x02), probeIdx, true)
	{
	}
}
