using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Ports;

namespace QuaviTra.DeviceConfigurator.Services;

/// <summary>
/// <see cref="IComDeviceManager"/> over the <see cref="EEDeviceManager"/> of the devices library.
/// </summary>
public class ComDeviceManager : IComDeviceManager
{
    private readonly EEDeviceManager deviceManager;

    public ComDeviceManager(EEDeviceManager deviceManager)
    {
        this.deviceManager = deviceManager ?? throw new ArgumentNullException(nameof(deviceManager));
    }

    /// <inheritdoc />
    public event EventHandler AvailableComPortsUpdated
    {
        // The device manager polls the ports only while a handler is attached.
        add => deviceManager.AvailablePortsUpdated += value;
        remove => deviceManager.AvailablePortsUpdated -= value;
    }

    /// <inheritdoc />
    public event EventHandler<ComDeviceEventArgs> DeviceFound;

    /// <inheritdoc />
    public IReadOnlyCollection<IDevicePort> AvailablePorts => deviceManager.AvailablePorts;

    /// <inheritdoc />
    public async Task ScanPortAsync(IDevicePort port)
    {
        var devices = await port.StartScanAsync();
        foreach (var device in devices)
        {
            DeviceFound?.Invoke(this, new ComDeviceEventArgs(port, device));
        }
    }

    /// <inheritdoc />
    public async Task InitializeDeviceAsync(IEEDevice device)
    {
        if (!device.IsFeatureInitialized(DeviceFeature.Basic))
        {
            await device.InitFeaturesAsync(DeviceFeature.Basic);
        }
    }

    /// <inheritdoc />
    public bool TryGetFeaturesToInitialize(IEEDevice device, IEnumerable<DeviceFeature> features, out IReadOnlyCollection<DeviceFeature> featuresToInitialize)
    {
        // Features the device does not offer are left out; optional features of a screen may be missing.
        featuresToInitialize = features
            .Distinct()
            .Where(feature => device.IsFeatureAvailable(feature) && !device.IsFeatureInitialized(feature))
            .ToList();
        return featuresToInitialize.Count > 0;
    }

    /// <inheritdoc />
    public Task InitDeviceFeaturesAsync(IEEDevice device, IReadOnlyCollection<IDeviceFeatureInitData> initDatas)
        => device.InitFeaturesAsync(initDatas);

    /// <inheritdoc />
    public bool AllFeaturesAvailable(IEEDevice device, DeviceFeature[] features)
        => features.All(device.IsFeatureAvailable);

    /// <inheritdoc />
    public bool AnyFeatureAvailable(IEEDevice device, DeviceFeature[] features)
        => features.Any(device.IsFeatureAvailable);
}
