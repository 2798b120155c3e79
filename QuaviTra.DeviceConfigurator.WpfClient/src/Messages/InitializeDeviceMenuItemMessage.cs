using QuaviTra.DeviceConfigurator.WpfClient.ViewModels;
using QuaviTra.NetStd.Devices.Ports;

namespace QuaviTra.DeviceConfigurator.WpfClient.Messages;

/// <summary>
/// Opens the device of a menu item; a <c>null</c> item closes the device open on the port.
/// </summary>
public class InitializeDeviceMenuItemMessage
{
    public InitializeDeviceMenuItemMessage(IDevicePort port, DeviceMenuItemViewModel? deviceMenuItemVm)
    {
        Port = port;
        DeviceMenuItemVm = deviceMenuItemVm;
    }

    public IDevicePort Port { get; }

    public DeviceMenuItemViewModel? DeviceMenuItemVm { get; }
}
