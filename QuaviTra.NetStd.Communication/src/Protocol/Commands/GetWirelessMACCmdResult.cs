namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
///     Represents the result of the 'get wireless MAC address' command.<br />
///     Data: status byte, then the 6 bytes of the address.
/// </summary>
public class GetWirelessMACCmdResult : EECmdResultBase
{
	/// <summary>
	///     Gets a minimum length of result data.
	/// </summary>
	internal override int? CheckMinDataLength => 7;
}
