namespace QuaviTra.NetStd.Devices
{
  using QuaviTra.NetStd.Communication.Protocol.Commands;

  /// <summary>
  /// Device custom device error mapper to implement custom errors for
  /// compelled error codes as
  /// <see cref="ErrorCode.ProductSpecific" /> or
  /// <see cref="ErrorCode.ProductSpecificEnd" />.
  /// </summary>
  internal interface ICustomDeviceErrorMapping
  {
    /// <summary>
    /// Maps the device error to a custom error text
    /// based on a resource entry.
    /// </summary>
    /// <param name="deviceError">The device error.</param>
    /// <param name="customDescriptionResourceName">Name of the custom description resource.</param>
    void MapDeviceError(DeviceErrorItem deviceError, out string customDescriptionResourceName);
  }
}
