/*
 * Supplies the emulated EEPROM contents plus a hook for custom value handling.
 */
namespace QuaviTra.NetStd.Communication.TransmissionLayer;

/// <summary>
/// Interface IEmulationEEPROMValues
/// </summary>
internal interface IEmulationEEPROMValues {
	EmulationEEPROM EEPROMValues { get; }
	void CustomValueHandling ();
}
