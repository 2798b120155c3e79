/*
 * Reports the module a firmware update targeted from the upper 16 bits and its hardware code from
 * the lower 16, e.g. 0x00010012 gives display, HW-Code 18 (0x0012).
 */
namespace QuaviTra.NetStd.Devices.Features.EventLog.Parser;

internal class FWUpdateParser : IAdditionalInfoParser
{
	public string Get(uint[] additionalInfo)
	{
		if(additionalInfo == null || additionalInfo.Length == 0)
		{
			return string.Empty;
		}

		var modNum = (additionalInfo[0] >> 16) & 0xFFFF;
		var hwCode = additionalInfo[0] & 0xFFFF;
		var module = modNum switch
		{
			0 => "transmitter",
			1 => "display",
			2 => "ext module",
			_ => "undefined",
		};
		return $"Module: {module} ({modNum}), HW-Code: {hwCode} (0x{hwCode:X4})";
	}
}
