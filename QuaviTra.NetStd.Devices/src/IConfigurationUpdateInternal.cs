namespace QuaviTra.NetStd.Devices
{
  using System.Threading.Tasks;

  using QuaviTra.NetStd.Communication.Protocol;

  /// <summary>
  /// Represents the configuration update with internal methods
  /// that should not be shown to the user.
  /// </summary>
  /// <seealso cref="QuaviTra.NetStd.Devices.IConfigurationUpdate" />
  internal interface IConfigurationUpdateInternal : IConfigurationUpdate
  {
    /// <summary>
    /// Gets the instance of <see cref="IEE31Protocol"/>.
    /// </summary>
    /// <value>
    /// The EE31.
    /// </value>
    IEE31Protocol EE31 { get; }

    /// <summary>
    /// Checks requirements before update can start.
    /// </summary>
    /// <param name="protocol">The protocol.</param>
    /// <returns>
    /// The requirement status.
    /// </returns>
    Task<(bool ok, DeviceError error)> CheckRequirementsAsync(IEE31Protocol protocol);
  }
}
