/*
 * Request built only from constants; no result parser is defined alongside it.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Commands;

public class GetWirelessMACCmdParams : EECmd0xEBParamBase
{
	/// <summary>
	///     Constructor
	/// </summary>
	public GetWirelessMACCmdParams()
		: base(0x0B, 0xD0, 0x0100)
	{
	}
}
