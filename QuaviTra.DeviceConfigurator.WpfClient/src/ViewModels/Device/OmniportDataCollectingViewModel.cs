/*
 * Shows the device's data-collecting feature. Loading reads the feature and builds one editable
 * view model per stored location, and renames write through to those location items, so
 * SyncConfigurationAsync sends them with DataCollecting. Importing a JSON file turns its
 * locations, sensors and measurands into selectable filters. Any import, filter selection change
 * or filter clear runs UpdateData, which asks the feature for matching data, refreshes
 * CollectedData and re-evaluates whether export is allowed. DataCollecting must be loaded by
 * InitializeViewModelWithPinRequestAsync before import, export, filtering or sync use it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using QuaviTra.NetStd.Communication.Protocol.Omniport;
using QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Omniport.Features;
using Microsoft.Extensions.Logging;
using softaware.ViewPort.Commands;
using softaware.ViewPort.UserInteraction;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

internal class OmniportDataCollectingViewModel
    : OmniportDetailViewModelBase<OmniportDataCollectingViewModel>
{
    private readonly UserInteraction.IUserInteractionProvider userInteractionProvider;

    private static readonly FileType ImportFileType = new("Collected data file", "json");
    private static readonly FileType ExportFileType = new("Export data file", "csv");

    public OmniportDataCollectingViewModel(
        IComDeviceManager deviceManager,
        Services.IDialogService dialogService,
        UserInteraction.IUserInteractionProvider userInteractionProvider)
        : base(deviceManager, dialogService)
    {
        this.userInteractionProvider = userInteractionProvider ?? throw new ArgumentNullException(nameof(userInteractionProvider));

        ImportCommand = new(ImportCommandHandler);
        // Export stays disabled until UpdateData has produced CollectedData, which is null until
        // the first import or filter change.
        ExportCommand = new(ExportCommandHandler, () => CollectedData is not null);
        // Each lambda reads the property when it runs, so it clears the array the latest import
        // created.
        ClearLocationFilterCommand = new(() => ClearFilter(ImportedLocations));
        ClearSensorFilterCommand = new(() => ClearFilter(ImportedSensors));
        ClearMeasurandFilterCommand = new(() => ClearFilter(ImportedMeasurands));
        ResetLocationsCommand = new(ResetLocations);
    }

    /// <summary>
    /// Replaced as a whole on each import; starting empty lets clearing and UpdateData run before
    /// any import.
    /// </summary>
    public OmniportSelectedFilterViewModel[] ImportedLocations { get; private set; } = Array.Empty<OmniportSelectedFilterViewModel>();
    public OmniportSelectedFilterViewModel[] ImportedSensors { get; private set; } = Array.Empty<OmniportSelectedFilterViewModel>();
    public OmniportSelectedFilterViewModel[] ImportedMeasurands { get; private set; } = Array.Empty<OmniportSelectedFilterViewModel>();
    public ObservableCollection<OmniportLocationViewModel> Locations { get; set; } = new ();

    /// <summary>
    /// A device-specific description appears only when the model text contains its term, ignoring
    /// case, so "OMNIPORT 2" shows the first one; with no device connected, all of them appear.
    /// </summary>
    public override IEnumerable<HelpTextLine> HelpTextLines => new List<HelpTextLine>
    {
        new HelpTextHeaderLine { TextResourceKey = LabelKey },
        new HelpTextLine
        {
            TextResourceKey = "OmniportDataCollecting_Description",
            IsAvailableFunc = () => Device?.ModelText.Contains("Omniport", StringComparison.OrdinalIgnoreCase) ?? true
        },
        new HelpTextLine
        {
            TextResourceKey = "OmniportDataCollecting_Tekhne_Description",
            IsAvailableFunc = () => Device?.ModelText.Contains("Tekhne", StringComparison.OrdinalIgnoreCase) ?? true
        },
        new HelpTextLine
        {
            TextResourceKey = "OmniportDataCollecting_WS29D_Description",
            IsAvailableFunc = () => Device?.ModelText.Contains("WS29D", StringComparison.OrdinalIgnoreCase) ?? true
        }
    };

    public Command ClearLocationFilterCommand { get; }

    public Command ClearSensorFilterCommand { get; }

    public Command ClearMeasurandFilterCommand { get; }

    public Command ResetLocationsCommand { get; }

    public AsyncCommand ImportCommand { get; }

    public AsyncCommand ExportCommand { get; }

    public DataCollectingFileDataDto? CollectedData { get; private set; }

    /// <summary>
    /// Stays null until initialization assigns the feature read from the device.
    /// </summary>
    public OmniportFeatureDataCollecting DataCollecting { get; private set; } = null!;

    public override bool HasValidationErrors => Locations.Any(x => !string.IsNullOrEmpty(x.Error));

    public override bool HasChangedData => base.HasChangedData || Locations.Any(x => x.HasChangedData);

    protected override string? LabelKey => "DeviceMenu_OmniportDataCollecting";

    protected override DeviceFeature[] RequiredDeviceFeatures => [DeviceFeature.OmniportDataCollecting];

    public override async Task InitializeViewModelWithPinRequestAsync()
    {
        // If this throws OmniportNeedsPinException, the base class asks for a PIN, authenticates
        // and calls this method again.
        DataCollecting = await Device.GetOmniportFeatureAsync<OmniportFeatureDataCollecting>();

        Locations = new ObservableCollection<OmniportLocationViewModel>(
            DataCollecting.Locations.Select(x => new OmniportLocationViewModel(x)).ToList());
    }

    public override async Task SyncConfigurationAsync(ILogger logger)
    {
        // Without initialization DataCollecting was never loaded, so there is nothing to send.
        if (!IsInitialized) return;

        try
        {
            logger.LogInformation("Sync OmniportDataCollectingViewModel started ...");

            await Device.SetOmniportFeatureAsync(DataCollecting);

            logger.LogInformation("Sync OmniportDataCollectingViewModel successfully completed");

            // Changes are cleared only after the device accepted the data; on failure they stay
            // marked and the exception is logged and rethrown to the caller.
            ClearChanges();
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Sync OmniportDataCollectingViewModel aborted");
            throw;
        }
    }

    private async Task ExportCommandHandler()
    {
        try
        {
            var userFile = await userInteractionProvider.GetFileToWriteAsync("DataCollectingHistory", ExportFileType);
            // Null means the user cancelled the file dialog, so nothing is written.
            if (userFile is not null)
            {
                // Uses the current culture's decimal separator, so under a German culture numbers
                // in the CSV are written with ",".
                await DataCollecting.ExportAsync(userFile.Path, NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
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
            var userFile = await userInteractionProvider.GetFileToReadAsync(ImportFileType);
            if (userFile is not null)
            {
                // The feature parses the file and then exposes the imported location, sensor and
                // measurand names used below.
                await DataCollecting.ImportAsync(userFile.Path);

                await dialogService.OpenInformationDialogAsync(Strings.DeviceInformation_ImportSuccess);

                // Passing the old array lets its items be unhooked; every new filter starts
                // unselected.
                ImportedLocations = CreateFilterListViewModels(DataCollecting.ImportedLocations, ImportedLocations);
                ImportedSensors = CreateFilterListViewModels(DataCollecting.ImportedSensors, ImportedSensors);
                ImportedMeasurands = CreateFilterListViewModels(DataCollecting.ImportedMeasurands, ImportedMeasurands);

                RaisePropertyChanged(nameof(ImportedLocations));
                RaisePropertyChanged(nameof(ImportedSensors));
                RaisePropertyChanged(nameof(ImportedMeasurands));
                // Recomputes CollectedData from the freshly built, all-unselected filters.
                UpdateData();
            }
        }
        catch (JsonException)
        {
            // A malformed file gets a plain message instead of the generic exception dialog.
            await dialogService.OpenInformationDialogAsync(Strings.DeviceInformation_ImportJsonError);
        }
        catch (Exception ex)
        {
            await dialogService.OpenExceptionDialogAsync(ex);
        }
    }

    /// <summary>
    /// Unhooks the previous items so they no longer trigger UpdateData, then creates one
    /// unselected, hooked item per name in input order; duplicate names give duplicate items.
    /// </summary>
    private OmniportSelectedFilterViewModel[] CreateFilterListViewModels(IEnumerable<string> filterList, OmniportSelectedFilterViewModel[] currentList)
    {
        foreach (var item in currentList)
        {
            item.PropertyChanged -= Filter_PropertyChanged;
        }

        var importedViewModels = filterList.Select(x => new OmniportSelectedFilterViewModel { Name = x, Selected = false }).ToArray();

        foreach (var item in importedViewModels)
        {
            item.PropertyChanged += Filter_PropertyChanged;
        }

        return importedViewModels;
    }

    private void ClearFilter(OmniportSelectedFilterViewModel[] filterList)
    {
        // An empty list has nothing to reset, so no recomputation happens.
        if (filterList.Length == 0) return;

        foreach (var item in filterList)
        {
            // The handler is detached while Selected is reset, so clearing five items runs
            // UpdateData once, not five times.
            item.PropertyChanged -= Filter_PropertyChanged;
            item.Selected = false;
            item.PropertyChanged += Filter_PropertyChanged;
        }

        UpdateData();
    }

    private void Filter_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Only selection changes affect the queried data; other property changes are ignored.
        if (e.PropertyName == nameof(OmniportSelectedFilterViewModel.Selected))
        {
            UpdateData();
        }
    }

    private void ResetLocations()
    {
        foreach (var location in Locations)
        {
            // Names become the default format applied to the 1-based position, so the third
            // location gets the format filled with 3; each assignment goes through Name, so it is
            // tracked as a change.
            location.Name = string.Format(OmniportFeatureDataCollecting.DefaultLocationNameFormat, Locations.IndexOf(location) + 1);
        }
    }

    private void UpdateData()
    {
        // Only the names of selected items in each list are passed to the feature.
        CollectedData = DataCollecting.GetData(
            [.. ImportedLocations.Where(x => x.Selected).Select(x => x.Name)],
            [.. ImportedSensors.Where(x => x.Selected).Select(x => x.Name)],
            [.. ImportedMeasurands.Where(x => x.Selected).Select(x => x.Name)]);

        RaisePropertyChanged(nameof(CollectedData));
        // CollectedData may have switched between null and a value, so export availability must be
        // re-evaluated.
        ExportCommand.RaiseCanExecuteChanged();
    }
}
