namespace QuaviTra.NetStd.Devices
{
  /// <summary>
  /// EE31 command codes whose special treatments and MVCode translations the device
  /// configurations look up (keys of IEECmdConverters.CmdSpecialTreatments/CfgMVCodeTranslations).
  /// </summary>
  public enum CustomCmdCode : byte
  {
    /// <summary>Get enabled measurement values (0x33).</summary>
    GetEnabledMeasValue = 0x33,

    /// <summary>Get measurement values (0x34).</summary>
    GetMeasValue = 0x34,

    /// <summary>Get data (0x67); its translation table follows the SI/US unit setting.</summary>
    GetSIUSUnit = 0x67,
  }

  /// <summary>
  /// Command codes of the older client/server command set (EE381).
  /// </summary>
  public enum ClientServerCmd : byte
  {
    ReadAdjustOutput = 0x33,
    ReadCalibDataAddressingStringSpa = 0x34,
    ReadOutput = 0x67,
  }

  /// <summary>
  /// Write commands of the self adjustments.
  /// </summary>
  internal static class CmdReadWrite
  {
    public const byte CalibrationTDewPoint = 0x6F;
    public const byte CalibrationHMC = 0x73;
  }

  /// <summary>
  /// Output ids of the live values.
  /// </summary>
  internal static class LiveValue
  {
    public const byte FirstLiveValue = 1;
    public const byte SecondLiveValue = 2;
  }
}
