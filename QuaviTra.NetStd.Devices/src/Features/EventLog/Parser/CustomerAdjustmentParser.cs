/*
 * Formats a measurand code from word 0 and four floats (offset, gain, pt low, pt high) from words
 * 1-4; fewer than five words give an empty string.
 */
namespace QuaviTra.NetStd.Devices.Features.EventLog.Parser;

internal class CustomerAdjustmentParser : IAdditionalInfoParser
{
	public string Get(uint[] additionalInfo)
	{
		if(additionalInfo == null || additionalInfo.Length <= 4)
		{
			return string.Empty;
		}

		// The word's bytes are reused as the float's bits, not converted as a number.
		var offset = BitConverter.GetBytes(additionalInfo[1]);
		var gain = BitConverter.GetBytes(additionalInfo[2]);
		var ptLow = BitConverter.GetBytes(additionalInfo[3]);
		var ptHigh = BitConverter.GetBytes(additionalInfo[4]);

		return $"Measurand code: {additionalInfo[0]}, Offset: {BitConverter.ToSingle(offset)}, Gain: {BitConverter.ToSingle(gain)}, Pt low: {BitConverter.ToSingle(ptLow)}, Pt high: {BitConverter.ToSingle(ptHigh)}";
	}
}
