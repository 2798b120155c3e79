/*
 * Formats a firmware version from the first word: a top byte of 80 marks a release and any other
 * value a developer preview, the next three bytes form the dotted version, and an optional second
 * word adds a build number.
 */
namespace QuaviTra.NetStd.Devices.Features.EventLog.Parser;

internal class FWVersionParser : IAdditionalInfoParser
{
	private const uint ReleaseIdentifier = 80;

	public string Get(uint[] additionalInfo)
	{
		if(additionalInfo == null || additionalInfo.Length == 0)
		{
			return string.Empty;
		}

		var buildType = ((additionalInfo[0] >> 24) & 0xFF) == ReleaseIdentifier ? "RELEASE" : "DEVELOPER PREVIEW";

		return additionalInfo.Length > 1
			? $"V{((additionalInfo[0] >> 16) & 0xFF)}.{((additionalInfo[0] >> 8) & 0xFF)}.{(additionalInfo[0] & 0xFF)} Build-Nr. {additionalInfo[1]} - {buildType}"
			: $"V{((additionalInfo[0] >> 16) & 0xFF)}.{((additionalInfo[0] >> 8) & 0xFF)}.{(additionalInfo[0] & 0xFF)} - {buildType}";
	}
}
