namespace QuaviTra.DeviceConfigurator.Services.OEM;

/// <summary>
/// Decides which device models the client offers.
/// </summary>
public static class DeviceFilter
{
    /// <summary>Returns <c>true</c> if the model is offered; this build offers every model.</summary>
    public static bool IsSupported(string modelText) => true;
}
