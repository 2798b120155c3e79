using QuaviTra.NetStd.Communication.TransmissionLayer;

namespace QuaviTra.NetStd.Communication.Scan.Omniport
{
	/// <summary>
	/// Class containing information provided by an omniport device, that its attached sensor.
	/// </summary>
	public record ProtocolScanResultOmniportAttachedSensor
	(
		string UniqueID,							// ID of transmission layer + omniport index
		ITransmissionLayer TransmissionLayer,		// TransmissionLayer of attached sensor (all omnicount of same type will use the same TransmissionLayer)
		string ModelText,							// ModelText of attached sensor
		string SerialNumber							// SerialNumber of attached sensor
	);
}
