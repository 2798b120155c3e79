namespace QuaviTra.NetStd.Devices
{
  using System.Threading.Tasks;

  /// <summary>
  /// Represents a service report, that contains further information to a
  /// common EE31 error code.
  /// </summary>
  public interface IDeviceError
  {
    /// <summary>
    /// Gets the error code.
    /// </summary>
    /// <value>
    /// The error code.
    /// </value>
    /// <remarks>
    /// This property is used in any case. If the error code is
    /// <see cref="ErrorCode.ProductSpecific"/> or
    /// <see cref="ErrorCode.ProductSpecificEnd"/>,
    /// there is an additional <see cref="CodeValue"/> with
    /// device specific values assigned.
    /// </remarks>
    ErrorCode Code { get; }

    /// <summary>
    /// Gets the additional code value of product specific errors.
    /// </summary>
    /// <value>
    /// The code value.
    /// </value>
    /// <remarks>
    /// This property is only used if the error code is
    /// <see cref="ErrorCode.ProductSpecific"/> or
    /// <see cref="ErrorCode.ProductSpecificEnd"/> 
    /// to differentiate between product specific error codes.
    /// </remarks>
    byte CodeValue { get; }

    /// <summary>
    /// Gets the error description.
    /// </summary>
    /// <value>
    /// The description.
    /// </value>
    string Description { get; }

    /// <summary>
    /// Gets the plain error description, that can also be used
    /// for e.g. data loggers an other reporting tools.
    /// </summary>
    /// <remarks>
    /// Plain means without any encoding or markups as HTML.
    /// </remarks>
    string DescriptionPlain { get; }

    /// <summary>
    /// Gets the additional information code (Code + InfoCode = unique id).
    /// </summary>
    /// <value>
    /// The information code.
    /// </value>
    /// <remarks>
    /// This property can be used with product specific error codes
    /// or only to differentiate between e.g. sensors errors.
    /// </remarks>
    ushort InfoCode { get; }

    /// <summary>
    /// Gets the severity, that shows the importance of the error.
    /// </summary>
    /// <value>
    /// The severity.
    /// </value>
    ErrorSeverity Severity { get; }

    /// <summary>
    /// Flag to determine, if this error is still activ and can be quitted.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance can be quit; otherwise, <c>false</c>.
    /// </value>
    /// <remarks>
    /// This property is dynamically created and read from the device.
    /// It's not ensured, that it has been quitted because of persisted
    /// device errors.
    /// </remarks>
    bool CanBeQuit { get; }

    /// <summary>
    /// Quits the error. As shown in <see cref="CanBeQuit"/> property,
    /// this is not always possible.
    /// </summary>
    Task QuitAsync();
  }
}
