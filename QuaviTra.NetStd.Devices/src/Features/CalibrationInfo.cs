/*
 * Builds display descriptions of calibrations for a measurand. The name comes from the measurand's
 * class text, plus a suffix chosen from the available calibration features, plus an optional probe
 * prefix. Multipoint entries carry no timestamp.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features
{
  internal class CalibrationInfo : ICalibrationInfo
  {
    private CalibrationInfo(MVCode measurand)
    {
      Measurand = measurand;
    }

    public MVCode Measurand { get; }

    public string Name { get; init; } = null!;
    public DateTime? Timestamp { get; init; }

    /// <summary>
    /// The name is the measurand class text followed by the multipoint suffix, and the timestamp is
    /// always null.
    /// </summary>
    public static CalibrationInfo CreateMultipoint(MVCode measurand)
      => new(measurand)
      {
        Timestamp = null,
        Name = $"{StringLoader.MVClassString(MVEnumerator.GetClass(measurand))} {AppResources.MultiPointCalibrationInfo_Suffix}"
      };

    /// <summary>
    /// CustomerCalibration takes precedence over CustomerCalibrationOffsetOnly, and with neither
    /// there is no suffix. For example, with ProbeId "P1" and CustomerCalibration available, the
    /// name is "P1 - &lt;class&gt; &lt;offset&gt;/&lt;2pt&gt;".
    /// </summary>
    public static CalibrationInfo Create(IDataPointConfiguration dataPoint, DateTime? timestamp, HashSet<DeviceFeature> available)
    {
      var calTypeSuffix = string.Empty;
      if (available.Contains(DeviceFeature.CustomerCalibration))
        calTypeSuffix = $" {AppResources.CalibrationInfo_Offset_Suffix}/{AppResources.CalibrationInfo_2pt_Suffix}";
      else if (available.Contains(DeviceFeature.CustomerCalibrationOffsetOnly))
        calTypeSuffix = $" {AppResources.CalibrationInfo_Offset_Suffix}";

      var name = $"{StringLoader.MVClassString(MVEnumerator.GetClass(dataPoint.Measurand))}{calTypeSuffix}";
      if (dataPoint.ProbeId != null)
      {
        name = $"{dataPoint.ProbeId} - {name}";
      }

      return new CalibrationInfo(dataPoint.Measurand)
      {
        Timestamp = timestamp,
        Name = name
      };
    }
  }
}
