/*
 * Shows every dialog of the application through one MaterialDesign DialogHost, closing whatever
 * dialog is already open before a new one is shown. Each public method builds a dialog view model,
 * usually hands it a callback that closes the host, and awaits DialogHost.Show, whose task
 * completes only when the dialog closes. The method then reads the outcome back from the view
 * model, such as a confirmation, PIN, sync or firmware success, or login result. The firmware path
 * also blocks application closing through the messenger while it runs and restores the default
 * afterwards.
 */
using System.Windows;

using QuaviTra.Downloader;
using QuaviTra.Downloader.DeviceFirmware;
using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.DeviceConfigurator.WpfClient.Messages;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Dialog;
using QuaviTra.NetStd.Devices;

using MaterialDesignThemes.Wpf;

using Microsoft.Extensions.Logging;

using softaware.ViewPort.Messaging;

using Duende.IdentityModel.OidcClient.Browser;

using Action = System.Action;

namespace QuaviTra.DeviceConfigurator.WpfClient.Services
{
    /// <summary>
    ///     Service to manage dialogs.
    /// </summary>
    public class DialogService : IDialogService
    {
        /// <summary>
        /// Show, Close and IsDialogOpen all address the host by this one name, so each dialog
        /// opened here replaces the previous one instead of stacking on it.
        /// </summary>
        private const string DialogIdentifier = "RootDialog";

        private readonly ISyncDeviceConfiguration syncConfiguration;
        private readonly IMessenger messenger;
        private readonly ILoggerFactory loggerFactory;

        public DialogService(
            ISyncDeviceConfiguration syncConfiguration,
            IMessenger messenger,
            ILoggerFactory loggerFactory)
        {
            // Null dependencies fail at construction instead of when a dialog that needs them is
            // first opened.
            this.syncConfiguration = syncConfiguration ?? throw new ArgumentNullException(nameof(syncConfiguration));
            this.messenger = messenger ?? throw new ArgumentNullException(nameof(messenger));
            this.loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
        }

        /// <inheritdoc />
        public Task OpenDialogAsync(IDialogViewModel viewModel)
        {
            CloseDialogIfNecessary();
            // No close callback is passed here, so closing is left to the supplied view model or
            // to the next dialog opened through this service.
            return DialogHost.Show(viewModel, DialogIdentifier);
        }

        /// <inheritdoc />
        public async Task<bool> OpenConfirmationDialogAsync(
            string title,
            string? text = null,
            string? confirmationButtonText = null,
            string? cancelButtonText = null)
        {
            CloseDialogIfNecessary();
            // A null or empty button text falls back to the localized "Ok" or "Cancel" resource.
            // For example, passing "" as confirmationButtonText shows the resolved "Ok" text.
            var confirmationViewModel = new ConfirmationDialogViewModel(
                title,
                text,
                string.IsNullOrEmpty(confirmationButtonText)
                    ? LocalizationProvider.GetLocalizedValue<string>("Ok")
                    : confirmationButtonText,
                string.IsNullOrEmpty(cancelButtonText)
                    ? LocalizationProvider.GetLocalizedValue<string>("Cancel")
                    : cancelButtonText,
                () => DialogHost.Close(DialogIdentifier));

            await DialogHost.Show(confirmationViewModel, DialogIdentifier);

            // Read only after Show returns, so it holds whatever the view model had set when the
            // dialog closed.
            return confirmationViewModel.Confirmed;
        }

        public async Task<string?> OpenDevicePinDialogAsync()
        {
            CloseDialogIfNecessary();
            var viewModel = new DevicePinDialogViewModel(() => DialogHost.Close(DialogIdentifier));
            await DialogHost.Show(viewModel, DialogIdentifier);

            // Like Confirmed above, this is read after the dialog has closed.
            return viewModel.DevicePin;
        }

        /// <inheritdoc />
        public async Task OpenInformationDialogAsync(string infoText)
        {
            CloseDialogIfNecessary();
            await DialogHost.Show(new InformationDialogViewModel(infoText, () => DialogHost.Close(DialogIdentifier), false), DialogIdentifier);
        }

        /// <inheritdoc />
        public Task OpenErrorDialogAsync(string errorText)
        {
            CloseDialogIfNecessary();
            return DialogHost.Show(new ErrorDialogViewModel(errorText), DialogIdentifier);
        }

        public Task OpenExceptionDialogAsync(Exception exception)
        {
            CloseDialogIfNecessary();
            return DialogHost.Show(new ExceptionDialogViewModel(exception), DialogIdentifier);
        }

        /// <inheritdoc />
        public async Task UpdateDeviceConfigurationAsync(IConfigurationUpdate configurationUpdate)
        {
            CloseDialogIfNecessary();
            // Each dialog gets a fresh logger whose category is the view model type.
            await DialogHost.Show(
                new UpdateDeviceConfigDialogViewModel(
                    configurationUpdate,
                    this.loggerFactory.CreateLogger<UpdateDeviceConfigDialogViewModel>(),
                    () => DialogHost.Close(DialogIdentifier)),
                DialogIdentifier);
        }

        /// <inheritdoc />
        public async Task<bool> UpdateDeviceFirmwareAsync(
            IEEDevice device,
            IFirmwareUpdateDefinition firmwareUpdateDefinition)
        {
            CloseDialogIfNecessary();

            // The view model is disposed when the method leaves, after the dialog has closed, on
            // both the success and the catch path.
            using var firmwareUpdateInProgressDialogViewModel = new FirmwareUpdateDialogViewModel(
                device,
                firmwareUpdateDefinition,
                this.loggerFactory.CreateLogger<FirmwareUpdateDialogViewModel>());

            try
            {
                var firmwareUpdateSuccess = false;

                // Closing the application is blocked while the firmware is written. The finally
                // block restores the default even if Show throws.
                this.messenger.Send(new SetApplicationCloseBehaviorMessage(Internal.ApplicationCloseBehavior.Block));

                // The opened handler runs once the dialog is visible. It subscribes to CloseDialog
                // before starting the update, so a result raised during UpdateFirmwareAsync is
                // captured in the local flag.
                await DialogHost.Show(
                    firmwareUpdateInProgressDialogViewModel,
                    DialogIdentifier,
                    async (object _, DialogOpenedEventArgs args) =>
                    {
                        var session = args.Session;
                        // The dialog is closed through the session handed to the opened event, not
                        // by identifier, and the result flag is set first so that it is in place
                        // when Show returns.
                        firmwareUpdateInProgressDialogViewModel.CloseDialog += (result) =>
                        {
                            firmwareUpdateSuccess = result;
                            session.Close();
                        };

                        await firmwareUpdateInProgressDialogViewModel.UpdateFirmwareAsync();
                    });

                // Stays false unless CloseDialog was raised with true. For example, if the dialog
                // is closed some other way, the caller gets false.
                return firmwareUpdateSuccess;
            }
            catch (Exception)
            {
                // Exceptions reaching here are reported as a failed update instead of being
                // rethrown.
                return false;
            }
            finally
            {
                this.messenger.Send(new SetApplicationCloseBehaviorMessage(Internal.ApplicationCloseBehavior.Default));
            }
        }

        /// <inheritdoc />
        public Task OpenUpdateVersionDialogAsync(
            AppDownloader appDownloader,
            IAppUpdateCheckResult appUpdateCheckResult)
        {
            CloseDialogIfNecessary();
            return DialogHost.Show(
                new UpdateVersionDialogViewModel(
                    appDownloader,
                    appUpdateCheckResult,
                    () => DialogHost.Close(DialogIdentifier)),
                DialogIdentifier);
        }

        /// <inheritdoc />
        public async Task<bool> SyncDeviceAsync(IEEDevice deviceToSync)
        {
            CloseDialogIfNecessary();
            using var syncInProgressDialogViewModel = new SyncInProgressDialogViewModel(
                this.syncConfiguration,
                deviceToSync,
                this.loggerFactory.CreateLogger<SyncInProgressDialogViewModel>());

            try
            {
                // Show's task completes when the dialog closes, not when StartSyncAsync finishes.
                // SyncSuccessful is read at that point.
                await DialogHost.Show(
                    syncInProgressDialogViewModel,
                    DialogIdentifier,
                    async (object _, DialogOpenedEventArgs _) => await syncInProgressDialogViewModel.StartSyncAsync());

                return syncInProgressDialogViewModel.SyncSuccessful;
            }
            catch (Exception)
            {
                // Unlike the firmware path, nothing needs restoring here, so an exception simply
                // becomes false.
                return false;
            }
        }

        /// <inheritdoc />
        public async Task<BrowserResult> LoginAsync(BrowserOptions options)
        {
            CloseDialogIfNecessary();
            var viewModel = new Auth0DialogViewModel(options, () => DialogHost.Close(DialogIdentifier));
            await DialogHost.Show(
                viewModel,
                DialogIdentifier,
                (object _, DialogClosingEventArgs _) =>
                {
                    // If the dialog closes without a result, for instance because another dialog
                    // replaced it, the result becomes Timeout, so the caller never receives null.
                    // The ??= keeps any result the view model already set.
                    viewModel.Result ??= new() { ResultType = BrowserResultType.Timeout };
                });

            return viewModel.Result;
        }

        /// <remarks>
        ///     When the dialog is currently closing, the Close() method throws an InvalidOperationException.
        ///     That is a race condition that can only be mitigated by lock(). Since we are in main-thread,
        ///     lock() is not working. So, we just silently ignore the exception.
        /// </remarks>
        private static void CloseDialogIfNecessary()
        {
            try
            {
                // The check avoids calling Close when no dialog is open on the host.
                if (DialogHost.IsDialogOpen(DialogIdentifier))
                {
                    DialogHost.Close(DialogIdentifier);
                }
            }
            catch (InvalidOperationException)
            {
            }
        }
    }
}
