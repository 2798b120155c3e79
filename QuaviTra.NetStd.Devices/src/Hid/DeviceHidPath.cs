using QuaviTra.NetStd.Communication.Connection.Hid;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Ports;

namespace QuaviTra.NetStd.Devices.Hid;

/// <summary>
/// Provides device port information for HID (Human Interface Device) connections over USB for the Hard3 software.
/// </summary>
/// <remarks>The DeviceHidPath class encapsulates a specific HID device path representation, wrapping the underlying FIODeviceHidPath to provide a port interface for operations such as retrieving the device name, serial number, and additional connection details.</remarks>
internal partial class DeviceHidPath(FIODeviceHidPath hidDevicePath) : IDevicePort
{
    /// <summary>
    /// Represents the internal device HID path used to identify the specific HID device associated with this port.
    /// </summary>
    private readonly FIODeviceHidPath _fioDevicePortHidPath = hidDevicePath;

    /// <inheritdoc/>
    public string Name => _fioDevicePortHidPath.Name;

    /// <inheritdoc/>
    public string AdditionalInfo => _fioDevicePortHidPath.Name;

    /// <inheritdoc/>
    public string? DevicePin { get; set; }
}
