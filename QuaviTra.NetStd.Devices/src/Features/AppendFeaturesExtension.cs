/*
 * Extension for merging device feature sets without changing the original set.
 */
namespace QuaviTra.NetStd.Devices.Features
{
  internal static class AppendFeaturesExtension
  {
    /// <summary>
    /// Copies the receiver first, so the caller's set stays unchanged. Duplicates collapse through
    /// HashSet equality.
    /// </summary>
    public static HashSet<DeviceFeature> Append(this HashSet<DeviceFeature> features, IEnumerable<DeviceFeature> featuresToAppend)
    {
      var combined = new HashSet<DeviceFeature>(features);
      combined.UnionWith(featuresToAppend);
      return combined;
    }

    public static HashSet<DeviceFeature> Append(this HashSet<DeviceFeature> features, params DeviceFeature[] featuresToAppend)
      => Append(features, (IEnumerable<DeviceFeature>)featuresToAppend);
  }
}
