using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.DeviceConfigurator.Services.Extensions;

/// <summary>
/// Extensions of <see cref="DeviceFeature"/>.
/// </summary>
public static class DeviceFeatureExtensions
{
    /// <summary>Gets the init data of a feature that needs no data of its own.</summary>
    public static IDeviceFeatureInitData DefaultInitData(this DeviceFeature feature) => new DefaultFeatureInitData(feature);

    private sealed class DefaultFeatureInitData : IDeviceFeatureInitData
    {
        public DefaultFeatureInitData(DeviceFeature featureType) => FeatureType = featureType;

        public DeviceFeature FeatureType { get; }
    }
}
