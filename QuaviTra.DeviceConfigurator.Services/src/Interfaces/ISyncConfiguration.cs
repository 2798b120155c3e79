using Microsoft.Extensions.Logging;

namespace QuaviTra.DeviceConfigurator.Services.Interfaces;

/// <summary>
/// A screen of an open device whose changed data can be written back to the device.
/// </summary>
public interface ISyncConfiguration
{
    /// <summary>Gets a value indicating whether the screen holds changes not yet written.</summary>
    bool HasChangedData { get; }

    /// <summary>Gets a value indicating whether the screen may be written at all.</summary>
    bool IsSyncAllowed { get; }

    /// <summary>Gets a value indicating whether the screen's data is invalid.</summary>
    bool HasValidationErrors { get; }

    /// <summary>Gets a value indicating whether the screen keeps its state after a sync.</summary>
    bool NoResetOnSync { get; }

    /// <summary>Gets or sets a value indicating whether the screen has read its data from the device.</summary>
    bool IsInitialized { get; set; }

    /// <summary>Writes the changed data to the device; throws on failure.</summary>
    Task SyncConfigurationAsync(ILogger logger);
}
