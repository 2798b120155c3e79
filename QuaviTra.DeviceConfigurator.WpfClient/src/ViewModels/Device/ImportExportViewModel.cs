/*
 * Lets the user export the connected device's configuration to a JSON file, or import one from
 * such a file. Each handler asks for a file and calls the device, then reports the outcome in an
 * information dialog. IsRunning is true while a handler runs and is cleared in finally. The text
 * returned by the last export or import is kept in ImportExportText, and HasImportedConfiguration
 * tells which of the two produced it. The text is cleared when a breadcrumb change message
 * arrives. A successful import also sends a navigation reset message. Importing is offered only
 * while a device is present and sensor discovery is not on.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.DeviceConfigurator.WpfClient.Messages;
using QuaviTra.DeviceConfigurator.WpfClient.Services;
using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Exceptions;
using QuaviTra.NetStd.Devices.Features;
using Microsoft.Extensions.Logging;
using softaware.ViewPort.Commands;
using softaware.ViewPort.Messaging;
using softaware.ViewPort.UserInteraction;
using IUserInteractionProvider = QuaviTra.DeviceConfigurator.WpfClient.UserInteraction.IUserInteractionProvider;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public class ImportExportViewModel
        : DeviceDetailViewModelBase
        , IReceiver<BreadCrumbViewModelChanged>
    {
        /// <summary>
        /// The extension has no leading dot. It feeds the file type filter, the suggested export
        /// name and the suffix check on import.
        /// </summary>
        private const string ImportExportFileExtension = "json";

        private readonly IMessenger messenger;
        private readonly IDialogService dialogService;
        private readonly IUserInteractionProvider userInteractionProvider;
        private readonly ILogger<ImportExportViewModel> logger;
        private bool hasImportedConfiguration;
        private bool isRunning;
        private string importExportText;

        public ImportExportViewModel(IComDeviceManager deviceManager, IMessenger messenger, IDialogService dialogService, IUserInteractionProvider userInteractionProvider, ILogger<ImportExportViewModel> logger)
            : base(deviceManager)
        {
            this.messenger = messenger ?? throw new ArgumentNullException(nameof(messenger));
            this.dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            this.userInteractionProvider = userInteractionProvider ?? throw new ArgumentNullException(nameof(userInteractionProvider));
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
            // The registration makes Receive run on every BreadCrumbViewModelChanged message.
            this.messenger.Register(this);
            ExportConfigurationCommand = new AsyncCommand(ExportConfigurationCommandHandler);
            // ImportAvailable decides whether the import command can execute. Export has no such
            // check.
            ImportConfigurationCommand = new AsyncCommand(ImportConfigurationCommandHandler, ImportAvailable);
        }

        /// <summary>
        /// The probe line is shown only when the device reports the Probes feature, and false when
        /// there is no device.
        /// </summary>
        public override IEnumerable<HelpTextLine> HelpTextLines => new List<HelpTextLine>
        {
            new HelpTextHeaderLine { TextResourceKey = this.LabelKey },
            new HelpTextLine { TextResourceKey = "ImportExport_Description", IsAvailableFunc = () => true },
            new HelpTextLine { TextResourceKey = "ImportExport_Probe_Description", IsAvailableFunc = () => this.Device?.IsFeatureAvailable(DeviceFeature.Probes) ?? false },
        };

        /// <summary>
        /// Import and export act on the device right away, so this page takes no part in
        /// configuration sync, and its sync method is a no-op.
        /// </summary>
        public override bool IsSyncAllowed => false;

        public bool IsRunning
        {
            get => this.isRunning;
            set => this.SetProperty(ref this.isRunning, value);
        }

        public AsyncCommand ExportConfigurationCommand { get; set; }

        public AsyncCommand ImportConfigurationCommand { get; set; }

        public string ImportExportText
        {
            get => this.importExportText;
            set => SetProperty(ref this.importExportText, value);
        }

        public bool HasImportedConfiguration
        {
            get => this.hasImportedConfiguration;
            set => SetProperty(ref this.hasImportedConfiguration, value);
        }

        protected override string LabelKey => "DeviceMenu_ImportExport";

        protected override DeviceFeature[] RequiredDeviceFeatures => new[] { DeviceFeature.ImportExport };

        protected override DeviceFeature[] OptionalDeviceFeatures => new[] { DeviceFeature.Probes };

        /// <summary>
        /// Navigating elsewhere discards the shown export or import text.
        /// </summary>
        public void Receive(BreadCrumbViewModelChanged message)
        {
            this.ImportExportText = null;
        }

        public override void InitializeViewModel()
        {
        }

        public override Task SyncConfigurationAsync(ILogger logger)
        {
            return Task.CompletedTask;
        }

        private async Task ExportConfigurationCommandHandler()
        {
            try
            {
                this.IsRunning = true;
                // The suggested name joins device name and serial number, for example name "Probe"
                // and serial 42 give "Probe_42.json".
                var currentUserFile = await this.userInteractionProvider.GetFileToWriteAsync($"{this.Device.DeviceName}_{this.Device.SerialNumber.Value}.{ImportExportFileExtension}", new FileType("config", ImportExportFileExtension));
                // A null file means the user cancelled the dialog, so nothing is exported and no
                // dialog is shown.
                if (currentUserFile != null)
                {
                    // The success text is the default and is replaced only when the export throws
                    // ArgumentException. The information dialog is shown in both cases.
                    var dialogSuccessMessage = LocalizationProvider.GetLocalizedValue<string>("DeviceInformation_ExportSuccess");
                    try
                    {
                        // The file was chosen in the save dialog, so an existing one is overwritten.
                        this.ImportExportText = await this.Device.ExportConfigurationAsync(currentUserFile.Path, overwrite: true);
                        // Clearing the flag marks ImportExportText as exported text rather than
                        // imported text.
                        this.HasImportedConfiguration = false;
                    }
                    catch (ArgumentException)
                    {
                        dialogSuccessMessage = LocalizationProvider.GetLocalizedValue<string>("DeviceInformation_ExportJsonError");
                    }

                    await this.dialogService.OpenInformationDialogAsync(dialogSuccessMessage);
                }
            }
            finally
            {
                this.IsRunning = false;
            }
        }

        private async Task ImportConfigurationCommandHandler()
        {
            try
            {
                this.IsRunning = true;
                var currentUserFile = await this.userInteractionProvider.GetFileToReadAsync(new FileType("config", ImportExportFileExtension));
                // A path whose end does not match "json" exactly, for example one ending in
                // upper-case "JSON", is ignored with no message.
                if (currentUserFile != null && currentUserFile.Path.EndsWith(ImportExportFileExtension))
                {
                    try
                    {
                        this.ImportExportText = await this.Device.ImportConfigurationAsync(currentUserFile.Path);
                        this.HasImportedConfiguration = true;

                        // The message is sent only after the import returned without an exception,
                        // with this view model as its sender.
                        this.messenger.Send(new ResetNavigationViewModelsMessage(this));

                        var dialogSuccessMessage = LocalizationProvider.GetLocalizedValue<string>("DeviceInformation_ImportSuccess");
                        await this.dialogService.OpenInformationDialogAsync(dialogSuccessMessage);
                    }
                    catch (ImportSettingsException er)
                    {
                        this.logger.LogError(er.Message, "Configuration import failed");
                        var localisedDeviceMenuImportFailed = LocalizationProvider.GetLocalizedValue<string>("DeviceInformation_ImportFailed");
                        await this.dialogService.OpenInformationDialogAsync(localisedDeviceMenuImportFailed);
                    }
                }
            }
            finally
            {
                this.IsRunning = false;
            }
        }

        /// <summary>
        /// With no device, import is unavailable. Otherwise it is available when SensorDiscoveryOn
        /// is null or false, and unavailable when it is true.
        /// </summary>
        private bool ImportAvailable()
        {
            if (this.Device != null)
            {
                return this.Device.SensorDiscoveryOn.HasValue ? !this.Device.SensorDiscoveryOn.Value : true;
            }

            return false;
        }
    }
}
