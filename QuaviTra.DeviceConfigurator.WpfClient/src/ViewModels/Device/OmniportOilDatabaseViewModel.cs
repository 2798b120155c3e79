/*
 * Presents a device's oil database as an editable list of oil entries, lets the user add, remove,
 * clear, import and export entries, and writes the list back to the device.
 * InitializeViewModelWithPinRequestAsync loads the OmniportFeatureOilDatabase and wraps each of
 * its oil parameters in an OmniportOilViewModel. Edits to those wrappers are written straight into
 * their OilParameter objects. SyncConfigurationAsync copies the current list, in its current
 * order, back into the feature and sends it to the device. Import replaces the feature's data and
 * rebuilds the list, while export writes from the feature object itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.DeviceConfigurator.WpfClient.Services;
using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;
using QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Features.ProcessParameters;
using QuaviTra.NetStd.Devices.Omniport.Features;
using Microsoft.Extensions.Logging;
using softaware.ViewPort.Commands;
using softaware.ViewPort.UserInteraction;
using IUserInteractionProvider = QuaviTra.DeviceConfigurator.WpfClient.UserInteraction.IUserInteractionProvider;
using Strings =QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings.Strings;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

internal class OmniportOilDatabaseViewModel : OmniportDetailViewModelBase<OmniportOilDatabaseViewModel>
{
    /// <summary>
    /// Import accepts plain JSON and the OilParameterSettings extension, while the export type
    /// below offers JSON only.
    /// </summary>
    private static readonly FileType ImportFileTypes = new("Oil Database", [
        "json",
        OilParameterSettings.FileExtension
    ]);

    private static readonly FileType ExportFileType = new("Oil Database", [
        "json"
    ]);

    private readonly IUserInteractionProvider userInteractionProvider;

    public OmniportOilDatabaseViewModel(IComDeviceManager deviceManager, IUserInteractionProvider userInteractionProvider,
        IDialogService dialogService)
        : base(deviceManager, dialogService)
    {
        // Only this dependency is null-checked here; the device manager and dialog service are
        // handed to the base constructor.
        this.userInteractionProvider =
            userInteractionProvider ?? throw new ArgumentNullException(nameof(userInteractionProvider));

        // Adding is capped at the device's allowed parameter count; after a change both
        // commands' enabled states are re-queried so the buttons stay in step with the list size.
        AddNewCommand = new Command(() =>
        {
            Oils.Add(new OmniportOilViewModel(OilDatabase.CreateOilParameter()));
            TrackChangedProperty(nameof(Oils));
            AddNewCommand.RaiseCanExecuteChanged();
            ClearAllCommand.RaiseCanExecuteChanged();
        }, () => Oils.Count < OmniportFeatureOilDatabase.AllowedNrOfParameters);

        ClearAllCommand = new Command(() =>
        {
            Oils.Clear();
            TrackChangedProperty(nameof(Oils));
            AddNewCommand.RaiseCanExecuteChanged();
            ClearAllCommand.RaiseCanExecuteChanged();
        }, () => Oils.Count > 0);

        // There is no CanExecute predicate here. Remove on an entry that is not in the list
        // returns false, yet TrackChangedProperty still runs and both other commands are
        // re-queried.
        RemoveCommand = new Command<OmniportOilViewModel>(removeEntry =>
        {
            Oils.Remove(removeEntry);
            TrackChangedProperty(nameof(Oils));
            AddNewCommand.RaiseCanExecuteChanged();
            ClearAllCommand.RaiseCanExecuteChanged();
        });

        // Both handlers catch their own exceptions and report them through dialogs, so no
        // exception leaves either async command.
        ImportCommand = new AsyncCommand(ImportCommandHandler);
        ExportCommand = new AsyncCommand(ExportCommandHandler);
    }

    /// <summary>
    /// The list is rebuilt on each read. Each description line matches ModelText
    /// case-insensitively, and when Device is null the ?? true makes all three available. For a
    /// model text of "ws29d-x", only the header and the WS29D line are available.
    /// </summary>
    public override IEnumerable<HelpTextLine> HelpTextLines =>
    [
        new HelpTextHeaderLine
        {
            TextResourceKey = LabelKey
        },
        new HelpTextLine
        {
            TextResourceKey = "OmniportOilDatabase_Description",
            IsAvailableFunc = () => Device?.ModelText.Contains("Omniport", StringComparison.OrdinalIgnoreCase) ?? true
        },
        new HelpTextLine
        {
            TextResourceKey = "OmniportOilDatabase_Tekhne_Description",
            IsAvailableFunc = () => Device?.ModelText.Contains("Tekhne", StringComparison.OrdinalIgnoreCase) ?? true
        },
        new HelpTextLine
        {
            TextResourceKey = "OmniportOilDatabase_WS29D_Description",
            IsAvailableFunc = () => Device?.ModelText.Contains("WS29D", StringComparison.OrdinalIgnoreCase) ?? true
        }
    ];

    public OmniportFeatureOilDatabase OilDatabase { get; private set; }

    public ObservableCollection<OmniportOilViewModel> Oils { get; set; } = [];

    /// <summary>
    /// An entry counts as invalid when its Error text is non-empty; null and empty both mean valid.
    /// </summary>
    public override bool HasValidationErrors => Oils.Any(x => !string.IsNullOrEmpty(x.Error));

    public override bool HasChangedData => base.HasChangedData || Oils.Any(x => x.HasChangedData);

    public Command AddNewCommand { get; }

    public Command ClearAllCommand { get; }

    public AsyncCommand ExportCommand { get; }

    public AsyncCommand ImportCommand { get; }

    public Command<OmniportOilViewModel> RemoveCommand { get; }

    protected override string LabelKey => "DeviceMenu_OmniportOilDatabase";

    protected override DeviceFeature[] RequiredDeviceFeatures => [DeviceFeature.OmniportOilDatabase];

    public override async Task InitializeViewModelWithPinRequestAsync()
    {
        // OilDatabase must be assigned before CreateOilViewModels runs, because that method reads
        // its OilParameters and AddNewCommand calls its CreateOilParameter.
        OilDatabase = await Device.GetOmniportFeatureAsync<OmniportFeatureOilDatabase>();

        CreateOilViewModels();
    }

    public override async Task SyncConfigurationAsync(ILogger logger)
    {
        // Before initialization OilDatabase is still null, so the sync is skipped instead of
        // dereferencing it.
        if (!IsInitialized)
        {
            return;
        }

        try
        {
            logger.LogInformation("Sync OmniportOilDatabaseViewModel started ...");

            // Entries created by AddNewCommand or dropped by RemoveCommand reach the feature only
            // here. The array follows the list's current order.
            OilDatabase.OilParameters = Oils.Select(x => x.OilParameter).ToArray();

            await Device.SetOmniportFeatureAsync(OilDatabase);

            logger.LogInformation("Sync OmniportOilDatabaseViewModel successfully completed");

            // Change tracking is cleared only after the device write succeeds. On failure the
            // exception is logged and rethrown, and the changed state stays as it was.
            ClearChanges();
        }
        catch (Exception ex)
        {
            logger.LogError(ex,"Sync OmniportOilDatabaseViewModel aborted");

            throw;
        }
    }

    private void CreateOilViewModels()
    {
        // The collection instance is replaced instead of refilled, so the RaisePropertyChanged
        // below is what points bindings at the new list.
        Oils = new ObservableCollection<OmniportOilViewModel>(
            OilDatabase.OilParameters.Select(x => new OmniportOilViewModel(x)));

        TrackChangedProperty(nameof(Oils));
        RaisePropertyChanged(nameof(Oils));
    }

    private async Task ExportCommandHandler()
    {
        try
        {
            // The suggested name joins device name and serial number; a device "X" with serial 123
            // gives "X_123_Oils". A null result ends the handler without exporting or showing a
            // dialog.
            var filePath = await userInteractionProvider.GetFileToWriteAsync(
                $"{Device.DeviceName}_{Device.SerialNumber.Value}_Oils",
                ExportFileType);

            if (filePath is not null)
            {
                await OilDatabase.Export(filePath.Path);

                await dialogService.OpenInformationDialogAsync(Strings.DeviceInformation_ExportSuccess);
            }
        }
        catch (Exception ex)
        {
            await dialogService.OpenExceptionDialogAsync(ex);
        }
    }

    private async Task ImportCommandHandler()
    {
        try
        {
            var filePath = await userInteractionProvider.GetFileToReadAsync(ImportFileTypes);

            if (filePath is not null)
            {
                // Import returns a warning text. A non-empty warning is shown instead of the
                // success message, but the list is rebuilt either way.
                var warningMessage = await OilDatabase.Import(filePath.Path);

                if (!string.IsNullOrEmpty(warningMessage))
                {
                    await dialogService.OpenInformationDialogAsync(warningMessage);
                }
                else
                {
                    await dialogService.OpenInformationDialogAsync(Strings.DeviceInformation_ImportSuccess);
                }

                // Rebuilding reads the freshly imported OilParameters and replaces Oils, so list
                // edits that were not synced are discarded.
                CreateOilViewModels();
            }
        }
        catch (System.Text.Json.JsonException)
        {
            // Malformed JSON gets its own message; this clause has to stay ahead of the general
            // Exception clause.
            await dialogService.OpenInformationDialogAsync(Strings.DeviceInformation_ImportJsonError);
        }
        catch (Exception ex)
        {
            await dialogService.OpenExceptionDialogAsync(ex);
        }
    }
}
