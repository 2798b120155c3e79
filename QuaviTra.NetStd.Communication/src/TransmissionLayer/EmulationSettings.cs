/*
 * Carries emulation options and binds them to a chosen device definition. Options come from an
 * earlier settings object, and its parameter storage is handed to devices that keep one.
 */
namespace QuaviTra.NetStd.Communication.TransmissionLayer;

public class EmulationSettings
{
    public bool EmulateTimings { get; set; } = true;

    public EmulationSettings()
    {
    }

    public EmulationSettings(IEmulationDeviceDefinition device, EmulationSettings settings)
    {
        if (settings != null)
        {
            EmulateTimings = settings.EmulateTimings;
            FirstReturnNAK = settings.FirstReturnNAK;
            ParameterStorage = settings.ParameterStorage;
        }

        EmulationDevice = device;
        // Storage is pushed to the device only when the dictionary is non-empty, so a null or
        // empty one leaves the device's property untouched.
        if (device is IEmulationParameterStorage deviceWithParameterStorage &&
            settings?.ParameterStorage?.Any() == true)
        {
            deviceWithParameterStorage.ParameterStorage = settings.ParameterStorage;
        }
    }

    public IEmulationDeviceDefinition EmulationDevice { get; set; }

    public bool FirstReturnNAK { get; set; }

    public IDictionary<int, byte[]> ParameterStorage { get; set; }
}
