namespace QuaviTra.DeviceConfigurator.WpfClient.Options;

/// <summary>
/// Section "FirmwareUpdateOptions" of appsettings.json: where device firmware is found.
/// </summary>
public class FirmwareUpdateOptions
{
    public string LocalPath { get; set; }

    public string OnlineUpdateUrl { get; set; }

    public string OmniportUrl { get; set; }

    public string OmniportProductUrl { get; set; }
}
