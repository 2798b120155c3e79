namespace QuaviTra.NetStd.Devices
{
  /// <summary>
  /// Enumeration of error severeties (at Device Errors).
  /// </summary>
  /// <remarks>
  /// <para><b>Hint:</b> Some errors may has a higher priority
  /// than the ones listed here. These ones will be used
  /// e.g. for firmware hw bug errors</para>
  /// </remarks>
  public enum ErrorSeverity : byte
  {
    /// <summary>
    /// No error available (default value).
    /// </summary>
    None = 0,

    /// <summary>
    /// A subnormal operation occured like a wrong input value, that
    /// can be cleared automatically.
    /// </summary>
    SubNormalOp = 1,

    /// <summary>
    /// A serious error has been detected. Service is recommended.
    /// </summary>
    ServiceRecommended = 2,

    /// <summary>
    /// A user error happened.
    /// </summary>
    User = 3,

    /// <summary>
    /// A fatal device error has been detected and further operation can not be
    /// guaranteed anymore. Please contact our support and send us the logfile for further investigation.
    /// </summary>
    Fatal = 4,

    /// <summary>
    /// Names the device configurations and the client use for the severities above.
    /// </summary>
    Warning = SubNormalOp,
    SensorAlarm = SubNormalOp,
    Error = ServiceRecommended,
    SensorError = ServiceRecommended,
  }
}
