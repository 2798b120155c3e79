/*
 * Turns the first additional-info word into the names of its set configuration bits, joined with "
 * | "; missing input gives an empty string.
 */
namespace QuaviTra.NetStd.Devices.Features.EventLog.Parser;

internal class ConfigurationBitsParser : IAdditionalInfoParser
{
	[Flags]
	private enum ConfigFlags
	{
		WDG_RST = 0x00000001,
		LCD_MOD = 0x00000002,
		ETH_MOD = 0x00000004,
		REL_MOD = 0x00000008,
		ARC_MOD = 0x00000010,
		TYPE_12MM = 0x00000020,
		TYPE_6MM = 0x00000040,
		COMP_MCP = 0x00000080,
		US_UNIT = 0x00000100,
		ROOM_VERS = 0x00000200,
		RP_COMP = 0x00000400,
		INT_VOLT = 0x00000800,
		PROB_HEAT = 0x00001000,
		DUAL_PROB = 0x00002000,
		Td_CAL = 0x00004000,
		TREF = 0x00008000,
		ARC_FRZ = 0x00010000,
		ARC_INT = 0x00020000,
		ARC_ENV = 0x00040000,
		TTK_COMP = 0x00080000,
		RHTK_COMP = 0x00100000,
		HYST_COMP = 0x00200000,
		TUBE_HEAT = 0x00400000,
		RES = 0x00800000
	}

	public string Get(uint[] additionalInfo)
	{
		if(additionalInfo == null || additionalInfo.Length == 0)
		{
			return string.Empty;
		}

		var selectedFeatures = new List<string>();
		// Each defined flag is tested on its own, in ascending value order, so bits above
		// 0x00800000 are ignored; e.g. 0x21 yields "WDG_RST | TYPE_12MM".
		foreach(ConfigFlags flag in Enum.GetValues<ConfigFlags>())
		{
			if((additionalInfo[0] & (uint)flag) != 0)
			{
				selectedFeatures.Add(flag.ToString());
			}
		}

		return string.Join(" | ", selectedFeatures.ToArray());
	}
}
