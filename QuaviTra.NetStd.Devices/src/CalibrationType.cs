namespace QuaviTra.NetStd.Devices
{
  /// <summary>
  /// Described a calibration that know from almost each EE31-based device.
  /// </summary>
  public enum CalibrationType
  {
    /// <summary>
    /// A calibration with two points, lower and upper value
    /// that are recommended to be around the half values of the
    /// device range. This is the default calibration type.
    /// </summary>
    Default50PctOfRange1or2points = 0,

    /// <summary>
    /// The name callers use for the one or two point calibration.
    /// </summary>
    Adjustment = Default50PctOfRange1or2points,

    /// <summary>
    /// Just useful for simple offset calibrations.
    /// </summary>
    DefaultOffset = 1,
  }
}
