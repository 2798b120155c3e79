namespace QuaviTra.DeviceConfigurator.WpfClient.Options;

/// <summary>
/// Section "FirmwareUpdateOptions" of appsettings.json: where device firmware is found.
/// </summary>
public class FirmwareUpdateOptions
{
    /// <summary>
    /// Environment variables in the configured path (e.g. %LOCALAPPDATA%) are expanded.
    /// </summary>
    public string LocalPath { get; set => field = value == null ? null : Environment.ExpandEnvironmentVariables(value); }

    public string OnlineUpdateUrl { get; set; }

    public string OmniportUrl { get; set; }

    public string OmniportProductUrl { get; set; }
}
