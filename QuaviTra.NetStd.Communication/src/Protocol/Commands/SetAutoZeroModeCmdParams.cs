namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
///     Sets auto zero is active or not
/// </summary>
public class SetAutoZeroModeCmdParams : EECmd0xEBParamBase
{
	/// <summary>
	///     Constructor
	/// </summary>
	/// <param name="setOn">True if auto zero mode should be active, false otherwise.</param>
	public SetAutoZeroModeCmdParams(bool setOn)
		: base(0x02, 0x6B, 0x0100, 0, false, new[] { (byte)(setOn ? 1 : 0) })
	{
	}
}
