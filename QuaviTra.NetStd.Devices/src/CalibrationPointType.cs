namespace QuaviTra.NetStd.Devices
{
  /// <summary>
  /// Available calibration point types.
  /// </summary>
  public enum CalibrationPointType
  {
    /// <summary>
    /// Values will be automatically read from device.
    /// </summary>
    Auto,

    /// <summary>
    /// The lower calibration point.
    /// </summary>
    Lower,

    /// <summary>
    /// The upper calibration point.
    /// </summary>
    Upper,
  }
}
