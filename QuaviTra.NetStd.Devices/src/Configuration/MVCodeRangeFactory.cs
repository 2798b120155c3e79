using System;
using System.Collections.Generic;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Configuration;

/// <summary>
/// Extends a set of measurand ranges to every measurand in the same class by converting the given
/// limits.
/// </summary>
internal static class MVCodeRangeFactory
{
  public static IReadOnlyDictionary<MVCode, Limit<double>> Build(
    IReadOnlyDictionary<MVCode, Limit<double>> ranges)
  {
    // Explicit input entries always win over derived ones. An earlier family member's derived
    // range is never overwritten, so input order decides which source a derived range comes from.
    Dictionary<MVCode, Limit<double>> allRanges = [];

    foreach (KeyValuePair<MVCode, Limit<double>> kvp in ranges)
    {
      allRanges.Add(kvp.Key, kvp.Value);

      IEnumerable<MVCode> mvFamily = MVEnumerator.GetCodesOfClass(MVEnumerator.GetClass(kvp.Key));
      foreach (MVCode mv in mvFamily)
      {
        if (ranges.ContainsKey(mv) || allRanges.ContainsKey(mv))
        {
          // no need to add measurement if it is contained in the input argument
          // or if we added an family member before
          continue;
        }

        // Both bounds are converted separately. If either conversion throws ArgumentException,
        // that measurand is left out rather than given a partial range.
        try
        {
          MeasValue lower =
            new(kvp.Key, MVOrigin.OriginalUnit, kvp.Value.Lower, mv, false);
          MeasValue upper =
            new(kvp.Key, MVOrigin.OriginalUnit, kvp.Value.Upper, mv, false);
          allRanges.Add(mv, new Limit<double>(lower.Value, upper.Value));
        }
        catch (ArgumentException)
        {
          // cannot convert - ignore this measurand
        }
      }
    }

    return allRanges;
  }
}
