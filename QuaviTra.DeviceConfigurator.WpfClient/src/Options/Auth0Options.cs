namespace QuaviTra.DeviceConfigurator.WpfClient.Options;

/// <summary>
/// Section "Auth0Options" of appsettings.json: the sign-in tenant.
/// </summary>
public class Auth0Options
{
    public string Domain { get; set; }

    public string ClientId { get; set; }

    public bool EnableTelemetry { get; set; }
}
