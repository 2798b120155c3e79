/*
 * Session-only flags, kept out of the settings file through ApplicationSettings.Temporary.
 */
namespace QuaviTra.DeviceConfigurator.WpfClient.Settings
{
    public class TemporarySettings
    {
        public bool EnableOilLibrary { get; set; } = false;
    }
}
