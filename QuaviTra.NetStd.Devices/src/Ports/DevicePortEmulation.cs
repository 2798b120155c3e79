using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.I2C;
using QuaviTra.NetStd.Communication.Scan;
using QuaviTra.NetStd.Communication.TransmissionLayer;
using QuaviTra.NetStd.Devices.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Ports;

/// <summary>
/// Provides an Emulation device port for testing and development purposes.
/// This class allows you to mimic the behavior of a real device port without requiring physical hardware.
/// </summary>
/// <remarks>
/// DevicePortEmulation is useful for:
/// - Unit testing device communication logic
/// - Development without hardware dependencies
/// - Simulating device responses for integration testing
/// </remarks>
internal class DevicePortEmulation : IDevicePortEmulation
{
    /// <summary>
    /// Created once per instance, so settings survive rescans while the instance is reused.
    /// </summary>
    public EmulationSettings Settings { get; } = new EmulationSettings();

    /// <summary>
    /// Initializes a new instance of the DevicePortEmulation class.
    /// </summary>
    private DevicePortEmulation()
    {
    }

    /// <summary>
    /// Gets the name of this device port implementation.
    /// </summary>
    public string Name => "Emulation";

    /// <summary>
    /// Gets additional information about the device port.
    /// </summary>
    public string AdditionalInfo => string.Empty;

    /// <summary>
    /// Gets or sets the bus address to scan for devices.
    /// </summary>
    public ushort? BusAddressToScan { get; set; }

    public string DevicePin { get; set; }
    /// <summary>
    /// Adds an emulation port to the port list if one doesn't already exist.
    /// </summary>
    /// <param name="portList">The list of device ports to add to.</param>
    public static void AddIfNotExists(List<IDevicePort> portList, IReadOnlyCollection<IDevicePort> availablePorts)
    {
        // Reuses the port from availablePorts so its Settings and BusAddressToScan carry over when
        // the list is rebuilt. Exactly one port is always added. SingleOrDefault throws if
        // availablePorts already holds more than one emulation port.
        portList.Add(availablePorts.SingleOrDefault(x => x is IDevicePortEmulation) ?? new DevicePortEmulation());
    }


    /// <summary>
    /// Starts a scan operation for emulated devices on the port.
    /// </summary>
    /// <returns>A collection of emulated device instances.</returns>
    public async Task<IReadOnlyCollection<IEEDevice>> StartScanAsync()
    {
        var result = await DeviceScan.StartEmulationAsync(this.Settings, this.BusAddressToScan);

        // The network flag is true only when the scan returns two or more devices. One device, or
        // none, counts as not networked.
        bool isNetwork = result.EE31.Length > 1;

        // Devices are created concurrently, and Task.WhenAll keeps them in scan order. If any
        // single creation fails, the whole scan fails.
        return await Task.WhenAll(
            result.EE31.Select(d => EEDeviceFactory.CreateDeviceAsync(d.UniqueID,
                                                                d.ModelText,
                                                                d.HWCode,
                                                                d.IsBootloader,
                                                                isNetwork,
                                                                d.EE31.TransmissionLayer))
        );
    }

}
