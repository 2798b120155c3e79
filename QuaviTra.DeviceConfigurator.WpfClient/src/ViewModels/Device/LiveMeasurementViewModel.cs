/*
 * Hosts a device's live view as a list of LiveMeasurementValueViewModel panels and gives all of
 * their charts one shared start time. The panels are built on initialization and again whenever
 * the device reports new measurement values. Their selections are restored from the measurands
 * saved per device name and saved back when the view is deselected. While the view is selected, a
 * timer polls device errors and exposes only the log-to-memory error as Description and Severity.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.DeviceConfigurator.WpfClient.Internal;
using QuaviTra.DeviceConfigurator.WpfClient.Settings;
using Microsoft.Extensions.Logging;
using MoreLinq;
using softaware.ViewPort.Commands;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

public class LiveMeasurementViewModel : DeviceDetailViewModelBase, IDeviceErrorUpdate
{
    private readonly ApplicationSettings applicationSettings;
    private readonly ErrorCode errorCodeToHandle;
    private IDeviceError? error;
    
    private long chartStartTicks;
    private bool isChartVisible;

    public ObservableCollection<LiveMeasurementValueViewModel> Measurements { get; set; } = [];

    public LiveMeasurementViewModel(IComDeviceManager deviceManager,
        ApplicationSettings applicationSettings) : base(deviceManager)
    {
        this.applicationSettings = applicationSettings ?? throw new ArgumentNullException(nameof(applicationSettings));
        errorCodeToHandle = ErrorCode.LogToMemoryActive;

        ToggleShowGraphCommand = new Command<ChartGraphToggleData>(ToggleShowGraphCommandHandler);
    }

    /// <summary>
    /// Exactly one of the two probe texts applies: the probe text needs the Probes feature, and the
    /// other is shown otherwise, including when no device is set.
    /// </summary>
    public override IEnumerable<HelpTextLine> HelpTextLines =>
    [
        new HelpTextHeaderLine { TextResourceKey = LabelKey },
        new HelpTextLine { TextResourceKey = "DeviceLiveView_Probe_Description", IsAvailableFunc = () => Device?.IsFeatureAvailable(DeviceFeature.Probes) ?? false },
        new HelpTextLine { TextResourceKey = "DeviceLiveView_NoProbe_Description", IsAvailableFunc = () => Device?.IsFeatureAvailable(DeviceFeature.Probes) != true },
        new HelpTextLine { TextResourceKey = "DeviceLiveView_Description" }
    ];

    public override bool IsSyncAllowed => false;

    public Command<ChartGraphToggleData> ToggleShowGraphCommand { get; private set; }

    public bool IsChartVisible
    {
        get => isChartVisible;
        set => SetProperty(ref isChartVisible, value);
    }

    public string? Description => error?.DescriptionPlain;
    
    public ErrorSeverity Severity => error?.Severity ?? ErrorSeverity.None;

    public override bool NoResetOnSync => true;

    protected override string LabelKey => "DeviceMenu_LiveView";

    protected override DeviceFeature[] RequiredDeviceFeatures =>
        [DeviceFeature.LiveValues];

    protected override DeviceFeature[]? OptionalDeviceFeatures => [DeviceFeature.Probes];

    public override void InitializeViewModel()
    {
        InitializeMeasurementViewModels();
        Device!.PropertyChanged += DevicePropertyChanged;
    }

    public override Task SyncConfigurationAsync(ILogger logger)
    {
        return Task.CompletedTask;
    }

    public void DeviceErrorUpdate(IReadOnlyCollection<IDeviceError> deviceErrors)
    {
        // Only the first error with the handled code is kept; when none is reported, Description
        // becomes null and Severity becomes None.
        error = deviceErrors.FirstOrDefault(x => x.Code == errorCodeToHandle);

        RaisePropertyChanged(nameof(Description));
        RaisePropertyChanged(nameof(Severity));
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            DisposeMeasurementViewModels();

            Device?.PropertyChanged -= DevicePropertyChanged;
        }

        base.Dispose(disposing);
    }

    protected override async void DeselectDetailView()
    {
        UpdateTimerEnabled = false;

        if (Device != null)
        {
            // Selections are saved in panel order, which is the index used to restore them in
            // InitializeMeasurementViewModels.
            await applicationSettings.UpdateDeviceSelectedLiveMeasurandsAsync(Device.DeviceName, [.. Measurements
                .Where(m => m.SelectedMeasurand?.DataPoint.Measurand != null)
                .Select(m=> m.SelectedMeasurand!.DataPoint.Measurand)]);
        }
    }

    protected override void SelectDetailView()
    {
        UpdateTimerEnabled = true;
    }

    protected override async Task UpdateTimerElapsedAsync()
    {
        DeviceErrorUpdate(await Device!.GetDeviceErrorsAsync());
    }

    private void DisposeMeasurementViewModels()
    {
        foreach (var liveMeasurementViewModel in Measurements)
        {
            liveMeasurementViewModel.Dispose();
        }
    }

    private void InitializeMeasurementViewModels()
    {
        // Existing panels are disposed before the list is cleared, so their subscriptions on the
        // old measurement values are removed.
        DisposeMeasurementViewModels();
        Measurements.Clear();

        // With probes, each measurement value gets its own panel with no choice. Without probes,
        // one panel is made per distinct measurand class, in first-seen order and capped at
        // MaxNrOfDisplayedMeasurements; each panel can choose among all values and starts on the
        // first code of its class. For example, values of two classes with a cap of one give a
        // single panel.
        if (Device!.IsFeatureAvailable(DeviceFeature.Probes))
        {
            foreach (var measurement in Device.MeasurementValues)
            {
                var viewModel = new LiveMeasurementValueViewModel([measurement]);

                Measurements.Add(viewModel);
            }
        }
        else
        {
            foreach (var onlySupportedMeasurandClass in Device.MeasurementValues
                         .Select(m => MVEnumerator.GetClass(m.DataPoint.Measurand)).Distinct()
                         .Take(Device.MaxNrOfDisplayedMeasurements))
            {
                var viewModel = new LiveMeasurementValueViewModel(Device.MeasurementValues,
                    MVEnumerator.GetFirstCodeOfClass(onlySupportedMeasurandClass));

                Measurements.Add(viewModel);
            }
        }

        // Saved entries are matched to panels by position; entries beyond the panel count are
        // dropped, and measurands a panel does not offer are ignored by TrySelect.
        foreach (var selectedLiveMeasurand in applicationSettings.GetSelectedLiveMeasurandsForDevice(Device.DeviceName)
                     .Select((x, i) => (Index: i, MeasurandToSelect: x)))
        {
            if (Measurements.Count > selectedLiveMeasurand.Index)
            {
                Measurements[selectedLiveMeasurand.Index].TrySelect(selectedLiveMeasurand.MeasurandToSelect);
            }
        }

        // Every panel starts with its chart shown; the first call sets chartStartTicks, so all
        // panels share one start time.
        Measurements
            .Select(x => new ChartGraphToggleData(x, true))
            .ForEach(toggle => ToggleShowGraphCommandHandler(toggle));
    }

    private void ToggleShowGraphCommandHandler(ChartGraphToggleData toggleParams)
    {
        // Zero means no chart is running. If two panels show charts and one is hidden, the start
        // stays; only hiding the last chart resets it, so the next chart shown gets a fresh start.
        if (chartStartTicks == 0)
        {
            chartStartTicks = DateTime.UtcNow.Ticks;
        }

        toggleParams.ViewModel.ToggleChart(toggleParams.State, chartStartTicks);

        if (Measurements.All(m => !m.ShowChart))
        {
            IsChartVisible = false;
            chartStartTicks = 0;
        }
        else
        {
            IsChartVisible = true;
        }
    }

    private void DevicePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(Device.MeasurementValues))
        {
            // The rebuild changes the collection the view reads, so it runs on the UI dispatcher;
            // it also reapplies the saved selections and the chart toggles.
            Application.Current.Dispatcher.Invoke(InitializeMeasurementViewModels);
        }
    }
}
