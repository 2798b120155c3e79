using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Scan;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Ports;

/// <summary>
/// Represents a Device port implementation for communicatiing over bluetooth LE (Hard4).
/// </summary>
internal class DevicePortBLE : IDevicePortBLE
{
    /// <inheritdoc/>
    public string Name => "Bluetooth";

    /// <inheritdoc/>
    public string AdditionalInfo => string.Empty;

    /// <inheritdoc/>
    public Guid? GuidToScan { get; set; }

    /// <inheritdoc/>
    public string? DevicePin { get; set; }

    public static void AddIfNotExists(List<IDevicePort> portList, IReadOnlyCollection<IDevicePort> availablePorts)
    {
        // Reuses the known port, so its scan settings survive each poll.
        portList.Add(availablePorts.SingleOrDefault(x => x is IDevicePortBLE) ?? new DevicePortBLE());
    }

    /// <inheritdoc/>
    public async Task<IReadOnlyCollection<IEEDevice>> StartScanAsync()
    {
        // GuidToScan may be null; it is passed through unchanged, so the scan filter is whatever
        // DeviceScan.StartBLEAsync does with a null value.
        var scanResults = await DeviceScan.StartBLEAsync(GuidToScan);
        // Select is lazy, so no device is created until Task.WhenAll enumerates the sequence.
        var devices = scanResults.EE31.Select(d =>
            EEDeviceFactory.CreateDeviceAsync(d.UniqueID, d.ModelText, d.HWCode, d.IsBootloader, false, d.EE31.TransmissionLayer));
        // The result keeps scan order, and if any creation fails the whole scan fails.
        return await Task.WhenAll(devices);
    }
}
