/*
 * Reuses the first word's bytes as a float and reports it as a Celsius temperature, or empty
 * without input.
 */
namespace QuaviTra.NetStd.Devices.Features.EventLog.Parser;

internal class BakeOutTemperatureParser : IAdditionalInfoParser
{
	public string Get(uint[] additionalInfo)
	{
		if(additionalInfo == null || additionalInfo.Length == 0)
		{
			return string.Empty;
		}

		var fValue = BitConverter.GetBytes(additionalInfo[0]);
		return $"Bake out temperature: {BitConverter.ToSingle(fValue)}°C";
	}
}
