namespace QuaviTra.NetStd.Devices
{
  /// <summary>
  /// Available types of factory reset known from EE31 based devices.
  /// </summary>
  public enum FactoryResetType
  {
    /// <summary>
    /// Parameter factory reset - values as labels, etc.
    /// </summary>
    Parameter,

    /// <summary>
    /// Adjustment factory reset - values as offsets, scaling
    /// factors, multi probe settings,...
    /// </summary>
    Adjustment,

    /// <summary>
    /// Feature factory reset - device specific values like display settings,
    /// calculations, logger settings, etc.
    /// </summary>
    Feature,
  }
}
