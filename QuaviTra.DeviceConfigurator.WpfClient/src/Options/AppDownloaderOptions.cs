namespace QuaviTra.DeviceConfigurator.WpfClient.Options;

/// <summary>
/// Section "AppDownloaderOptions" of appsettings.json: where application updates are found.
/// </summary>
public class AppDownloaderOptions
{
    public string OnlineUpdateUrl { get; set; }

    /// <summary>
    /// Environment variables in the configured path (e.g. %LOCALAPPDATA%) are expanded.
    /// </summary>
    public string LocalPath { get; set => field = value == null ? null : Environment.ExpandEnvironmentVariables(value); }

    public string ContainerName { get; set; }
}
