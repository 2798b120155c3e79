using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices.Omniport.Features;

/// <summary>
/// Contains the init data of the omniport firmware update feature.
/// </summary>
public class OmniportFirmwareUpdateInitData : IDeviceFeatureInitData
{
    /// <inheritdoc />
    public DeviceFeature FeatureType => DeviceFeature.OmniportFirmwareUpdate;

    /// <summary>
    /// Gets a value with the remote download url.
    /// </summary>
    public string RemoteUrl { get; set; } = null!;

    /// <summary>
    /// Gets a value with the product download url.
    /// </summary>
    public string ProductUrl { get; set; } = null!;
}
