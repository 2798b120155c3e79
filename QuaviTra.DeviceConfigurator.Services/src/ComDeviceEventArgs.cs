using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Ports;

namespace QuaviTra.DeviceConfigurator.Services;

/// <summary>
/// A device found on a port.
/// </summary>
public class ComDeviceEventArgs : EventArgs
{
    public ComDeviceEventArgs(IDevicePort port, IEEDevice device)
    {
        Port = port;
        IEEDevice = device;
    }

    /// <summary>Gets the port the device was found on.</summary>
    public IDevicePort Port { get; }

    /// <summary>Gets the device.</summary>
    public IEEDevice IEEDevice { get; }
}
