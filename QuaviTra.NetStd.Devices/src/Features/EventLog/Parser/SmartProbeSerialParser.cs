/*
 * Builds a hex serial number from the first four words, each laid out in BitConverter byte order,
 * so 16 bytes become 32 hex digits; fewer than four words give an empty string.
 */
namespace QuaviTra.NetStd.Devices.Features.EventLog.Parser;

internal class SmartProbeSerialParser : IAdditionalInfoParser
{
	public string Get(uint[] additionalInfo)
	{
		if(additionalInfo == null || additionalInfo.Length <= 3)
		{
			return string.Empty;
		}

		var bytes = new List<byte>();
		bytes.AddRange(BitConverter.GetBytes(additionalInfo[0]));
		bytes.AddRange(BitConverter.GetBytes(additionalInfo[1]));
		bytes.AddRange(BitConverter.GetBytes(additionalInfo[2]));
		bytes.AddRange(BitConverter.GetBytes(additionalInfo[3]));

		return $"Serialnumber: {Convert.ToHexString([.. bytes])}";
	}
}
