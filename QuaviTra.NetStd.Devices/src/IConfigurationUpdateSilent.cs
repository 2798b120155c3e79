namespace QuaviTra.NetStd.Devices
{
  using System.Threading.Tasks;

  using QuaviTra.NetStd.Communication.Protocol;

  /// <summary>
  /// Represents configuration updates that can be called at once
  /// without an instance of <see cref="IConfigurationUpdate"/>.
  /// </summary>
  /// <remarks>
  /// This is especially needed by the <see cref="DeviceConfigSilent"/>
  /// class.
  /// </remarks>
  internal interface IConfigurationUpdateSilent
  {
    /// <summary>
    /// Checks the requirements asynchronously.
    /// </summary>
    /// <param name="ee31">The <see cref="IEE31Protocol"/> implementation.</param>
    /// <param name="updateInfos">The update infos for device verification.</param>
    Task<bool> CheckRequirementsAsync(IEE31Protocol ee31, ConfigurationUpdateInfos updateInfos);

    /// <summary>
    /// Applies the configuration update.
    /// </summary>
    /// <param name="ee31">The <see cref="IEE31Protocol"/> implementation.</param>
    Task ApplyAsync(IEE31Protocol ee31);
  }
}
