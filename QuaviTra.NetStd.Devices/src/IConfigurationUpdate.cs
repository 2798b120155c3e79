namespace QuaviTra.NetStd.Devices
{
  using System.Threading.Tasks;

  using QuaviTra.NetStd.Communication.Protocol;

  /// <summary>
  /// Represents a configuration update that allows to interact
  /// with the user until everything is checked or the update has been successfull.
  /// </summary>
  /// <remarks>
  /// See <see cref="Device.New" /> for a kind of fluent usage of this interface.
  /// </remarks>
  public interface IConfigurationUpdate
  {
    /// <summary>
    /// Gets the information text, that should be shown to the user
    /// before the update can be started.
    /// </summary>
    /// <value>
    /// The information text.
    /// </value>
    string InfoText { get; }

    /// <summary>
    /// Applies the configuration update.
    /// </summary>
    Task ApplyAsync();
  }
}
