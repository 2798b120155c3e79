/*
 * Declares the asynchronous dialog operations the client can ask for. These are generic dialogs
 * driven by an IDialogViewModel, confirmation, information, error and exception messages, and
 * device configuration, firmware and sync flows. It also covers app update notices, a browser
 * login through the OIDC client and a device PIN prompt. Every member returns a Task, so each call
 * can be awaited.
 */
using Duende.IdentityModel.OidcClient.Browser;
using QuaviTra.Downloader;
using QuaviTra.Downloader.DeviceFirmware;
using QuaviTra.NetStd.Devices;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Dialog;

namespace QuaviTra.DeviceConfigurator.WpfClient.Services;

public interface IDialogService
{
    public Task OpenDialogAsync(IDialogViewModel viewModel);

    /// <summary>
    /// Only the title is required; text and button captions default to null.
    /// </summary>
    public Task<bool> OpenConfirmationDialogAsync(string title,
        string? text = null,
        string? confirmationButtonText = null,
        string? cancelButtonText = null);

    public Task OpenInformationDialogAsync(string infoText);

    public Task OpenErrorDialogAsync(string errorText);

    public Task OpenExceptionDialogAsync(Exception exception);

    public Task UpdateDeviceConfigurationAsync(IConfigurationUpdate configurationUpdate);

    /// <summary>
    /// Reports a bool result, unlike the configuration update, which returns a plain Task.
    /// </summary>
    public Task<bool> UpdateDeviceFirmwareAsync(IEEDevice device,
        IFirmwareUpdateDefinition firmwareUpdateDefinition);

    public Task OpenUpdateVersionDialogAsync(AppDownloader appDownloader,
        IAppUpdateCheckResult appUpdateCheckResult);

    public Task<bool> SyncDeviceAsync(IEEDevice deviceToSync);

    public Task<BrowserResult> LoginAsync(BrowserOptions options);
    
    /// <summary>
    /// The PIN result is nullable.
    /// </summary>
    public Task<string?> OpenDevicePinDialogAsync();
}
