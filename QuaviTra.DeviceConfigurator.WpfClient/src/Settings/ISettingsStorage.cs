/*
 * Loads and saves the whole ApplicationSettings object asynchronously, with no per-setting access.
 */
namespace QuaviTra.DeviceConfigurator.WpfClient.Settings;

public interface ISettingsStorage
{
    #region Methods

    public Task<ApplicationSettings> GetApplicationSettingsAsync();

    public Task SaveApplicationSettingsAsync(ApplicationSettings applicationSettings);

    #endregion Methods
}
