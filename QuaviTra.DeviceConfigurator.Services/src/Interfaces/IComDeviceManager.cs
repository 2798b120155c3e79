using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Ports;

namespace QuaviTra.DeviceConfigurator.Services.Interfaces;

/// <summary>
/// The client's access to the ports, the devices found on them and their features.
/// </summary>
public interface IComDeviceManager
{
    /// <summary>Raised when the list of available ports has changed.</summary>
    event EventHandler AvailableComPortsUpdated;

    /// <summary>Raised once for every device a port scan finds.</summary>
    event EventHandler<ComDeviceEventArgs> DeviceFound;

    /// <summary>Gets the ports currently available.</summary>
    IReadOnlyCollection<IDevicePort> AvailablePorts { get; }

    /// <summary>Scans the <paramref name="port"/> and raises <see cref="DeviceFound"/> for each device.</summary>
    Task ScanPortAsync(IDevicePort port);

    /// <summary>Initializes the basic information of a found device.</summary>
    Task InitializeDeviceAsync(IEEDevice device);

    /// <summary>
    /// Gets the features of <paramref name="features"/> the device offers but has not initialized yet.
    /// </summary>
    /// <returns><c>true</c> if there is at least one such feature.</returns>
    bool TryGetFeaturesToInitialize(IEEDevice device, IEnumerable<DeviceFeature> features, out IReadOnlyCollection<DeviceFeature> featuresToInitialize);

    /// <summary>Initializes the features named by <paramref name="initDatas"/>.</summary>
    Task InitDeviceFeaturesAsync(IEEDevice device, IReadOnlyCollection<IDeviceFeatureInitData> initDatas);

    /// <summary>Returns <c>true</c> if the device offers every one of the <paramref name="features"/>.</summary>
    bool AllFeaturesAvailable(IEEDevice device, DeviceFeature[] features);

    /// <summary>Returns <c>true</c> if the device offers at least one of the <paramref name="features"/>.</summary>
    bool AnyFeatureAvailable(IEEDevice device, DeviceFeature[] features);
}
