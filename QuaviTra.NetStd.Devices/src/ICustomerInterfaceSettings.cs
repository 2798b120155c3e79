namespace QuaviTra.NetStd.Devices
{
  using QuaviTra.NetStd.Devices.Common;

  /// <summary>
  /// Represents the communication settings of the Customer <see cref="MasterInterface"/>.
  /// </summary>
  /// <seealso cref="QuaviTra.NetStd.Devices.ICommunicationSettings" />
  /// <seealso cref="System.ICloneable" />
  public interface ICustomerInterfaceSettings : ICommunicationSettings, IReadOnlyConfiguration
  {
    /// <summary>
    /// Gets or sets the bus address.
    /// </summary>
    /// <value>
    /// The bus address.
    /// </value>
    ushort BusAddress { get; set; }

    /// <summary>
    /// Gets the range of the bus address.
    /// </summary>
    /// <value>
    /// The range of the bus address.
    /// </value>
    Limit<ushort> BusAddressRange { get; }
  }
}
