using System.Linq;
using System.Collections.Generic;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices.Omniport.Features;

/// <summary>
/// Provides access to the specialized <see cref="OmniportFeature"/> instances.
/// </summary>
internal class OmniportFeatures
{
    /// <summary>
    /// Contains all available omniport feature groups. Never <c>null</c>.
    /// </summary>
    /// <value>An <see cref="HashSet{T}"/> of <see cref="OmniportFeature"/> containing all available instances.</value>
    public static HashSet<OmniportFeature> Available { get; } =
    [
        new OmniportFeatureBasic(),
        new OmniportFeatureOilDatabase(),
        new OmniportFeatureDataCollecting(),
        new OmniportFeatureFirmwareUpdate(),
    ];

    /// <summary>
    /// Gets the <see cref="OmniportFeatureBasic"/> instance.
    /// </summary>
    /// <exception cref="InvalidOperationException">As the basic feature cannot be excluded - equivalent to <see cref="ISerialComponentWithFeatures.HasDeviceFeature"/> returning <c>null</c>.</exception>
    public static OmniportFeatureBasic Basic => Available.OfType<OmniportFeatureBasic>().Single();

    /// <summary>
    /// Gets a value that indicates whether the component has the requested omniport feature.
    /// </summary>
    /// <param name="deviceFeature">The feature as enumeration.</param>
    /// <param name="feature">The feature as <see cref="OmniportFeature"/>.</param>
    /// <returns><c>true</c> if the feature is available.</returns>
    public static bool HasDeviceFeature(DeviceFeature deviceFeature, out OmniportFeature? feature)
    {
        // SingleOrDefault throws if two features report the same DeviceFeature, so each value must
        // stay unique in Available.
        feature = Available
            .SingleOrDefault(x => x.DeviceFeature == deviceFeature);

        return feature != null;
    }

    /// <summary>
    /// Gets a value that indicates whether the component has the requested omniport feature.
    /// </summary>
    /// <typeparam name="T">The specific feature instance.</typeparam>
    /// <param name="feature">The feature as instance.</param>
    /// <returns><c>true</c> if the feature is available.</returns>
    public static bool HasDeviceFeature<T>(out T? feature) where T : OmniportFeature
    {
        // T matches subclasses too, so two features deriving from T make this throw.
        feature = Available
            .SingleOrDefault(x => x is T) as T;

        return feature != null;
    }
}
