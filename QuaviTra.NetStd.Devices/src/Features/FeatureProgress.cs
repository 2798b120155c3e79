namespace QuaviTra.NetStd.Devices.Features;

/// <summary>
/// Data class notifying a progress in a feature initialisation
/// </summary>
public class FeatureProgress
{
    /// <summary>
    /// Only this library creates progress reports.
    /// </summary>
    internal FeatureProgress()
    {
    }

    public DeviceFeature FeatureType { get; internal set; }

    public int ProgressPercent { get; internal set; }
}
