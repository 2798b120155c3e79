namespace QuaviTra.NetStd.Devices.Features.EventLog.Parser;

internal class CustomerAdjustmentDateParser : IAdditionalInfoParser
{
	public string Get(uint[] additionalInfo)
	{
		if(additionalInfo == null || additionalInfo.Length <= 1)
		{
			return string.Empty;
		}

		// Byte 1 is a two-digit year placed in the current century. Byte 2 is the month and byte 3
		// the day. An invalid month or day leaves the date out.
		var century = (DateTime.Now.Year / 100) * 100;
		DateTime dt;
		try
		{
			dt = new DateTime((century + (int)((additionalInfo[1] >> 8) & 0xFF)),
									 (int)((additionalInfo[1] >> 16) & 0xFF),
									 (int)((additionalInfo[1] >> 24) & 0xFF));
		}
		catch(ArgumentOutOfRangeException)
		{
			return $"Measurand code: {additionalInfo[0]}";
		}

		return $"Measurand code: {additionalInfo[0]}, Date: {dt}";
	}
}
