using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices;

/// <summary>
/// Data to be provided to the device when initializing the firmware update feature <see cref="FirmwareUpdateFeature"/>.
/// </summary>
public class FirmwareUpdateInitData : IDeviceFeatureInitData
{
    /// <summary>
    /// Allow flashing of any older (or equal) version, even ones with smaller build numbers.
    /// </summary>
    public bool AllowDowngrade { get; set; }
    /// <summary>
    /// This provides the device feature related to this init data.
    /// </summary>
    public DeviceFeature FeatureType => DeviceFeature.FirmwareUpdate;

    /// <summary>
    /// An additional local search path for firmware files.
    /// </summary>
    public string? LocalPath { get; set; }

    /// <summary>
    /// Additional local search paths for firmware files specifically for "Factory Automation" firmwares (HFxxxx).
    /// </summary>
    public IEnumerable<string> AdditionalLocalSearchPaths { get; set; } = Enumerable.Empty<string>();

    /// <summary>
    /// The base URL from which the update will be downloaded. If null no online update feature will work.
    /// </summary>
    public string? OnlineUpdateUrl { get; set; }

    /// <summary>
    /// Flag which indicates if the hardware code should be checked or not.
    /// </summary>
    public bool SkipHWCodeCheck { get; set; }

    /// <summary>
    /// Flag which indicates if the build number and firmware release state (i.e. alpha, beta. release candidate or release) will be shown or not.
    /// </summary>
    public bool ShowBuildNumberAndReleaseState { get; set; }
}
