/*
 * Splits the first word into four bytes, high byte first: interface, mode, param, protocol; e.g.
 * 0x01020304 gives 1, 2, 3, 4.
 */
namespace QuaviTra.NetStd.Devices.Features.EventLog.Parser;

internal class CommSettingsParser : IAdditionalInfoParser
{
	public string Get(uint[] additionalInfo)
	{
		if(additionalInfo == null || additionalInfo.Length == 0)
		{
			return string.Empty;
		}

		return $"Interface: {(additionalInfo[0] >> 24) & 0xFF}, Mode: {(additionalInfo[0] >> 16) & 0xFF}, Param: {(additionalInfo[0] >> 8) & 0xFF}, Protocol: {(additionalInfo[0] >> 0) & 0xFF}";
	}
}
