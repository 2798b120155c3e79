namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels;

/// <summary>
/// Settings for firmware update behaviour: where firmware images are searched for, and which checks
/// and details apply during an update.
/// </summary>
public class FirmwareUpdateDevSettings
{
    #region Properties

    /// <summary>
    ///     Gets or sets the locations to search for firmware images.
    /// </summary>
    public IEnumerable<string> AdditionalSearchPaths { get; set; }

    /// <summary>
    ///     Gets or sets a value indicating whether to allow downgrade to earlier version.
    /// </summary>
    public bool AllowDowngrade { get; set; }

    /// <summary>
    ///     Gets or sets a value indicating whether to enable CLI-only features.
    /// </summary>
    public bool EnableCLI { get; set; }

    /// <summary>
    ///     Gets or sets the path to search for firmware images.
    /// </summary>
    public string LocalPath { get; set; }

    /// <summary>
    ///     Gets or sets a value indicating whether to skip the FW hardware code check.
    /// </summary>
    public bool SkipHWCodeCheck { get; set; }

    /// <summary>
    ///     Gets or sets a value indicating whether to show firmware update identifier and release state build numbers.
    /// </summary>
    public bool ShowBuildNumberAndReleaseState { get; set; }

    #endregion
}
