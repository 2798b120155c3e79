namespace QuaviTra.DeviceConfigurator.WpfClient.Options;

/// <summary>
/// Section "AppDownloaderOptions" of appsettings.json: where application updates are found.
/// </summary>
public class AppDownloaderOptions
{
    public string OnlineUpdateUrl { get; set; }

    public string LocalPath { get; set; }

    public string ContainerName { get; set; }
}
