using QuaviTra.NetStd.Devices;

namespace QuaviTra.DeviceConfigurator.WpfClient.Messages;

/// <summary>
/// Opens the screens of an initialized device.
/// </summary>
public class OpenDeviceMessage
{
    public OpenDeviceMessage(IEEDevice device, bool keepMenuOpen)
    {
        Device = device;
        KeepMenuOpen = keepMenuOpen;
    }

    public IEEDevice Device { get; }

    public bool KeepMenuOpen { get; }
}
