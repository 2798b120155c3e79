/*
 * LDPT40 is a variant of TDS401H that changes only the model text and returns one fixed device
 * name, whatever measurands are supported.
 */
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Devices.Configuration;

internal class LDPT40 : TDS401H
{
	public override string ModelText
	{
		get => "LDPT40";
	}

	public override string GetCustomDeviceName(IEnumerable<MVCode> supportedMeasurands)
	{
		return AppResources.deviceName_LDPT40_TALVANO;
	}
}
