namespace QuaviTra.Downloader;

/// <summary>
/// The application id sent to the update server (SWID); its name is also the prefix of the update blobs.
/// </summary>
public enum AppId
{
    DeviceConfigurator
}
