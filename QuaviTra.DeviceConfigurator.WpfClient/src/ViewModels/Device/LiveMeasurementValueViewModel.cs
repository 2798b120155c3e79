/*
 * Shows one live measurement, chosen from a set of measurement values, with its current value, its
 * min/max/average details and an optional time chart. The selected DataPointViewModel decides
 * which IMeasurementValue is read. The view model subscribes to that value's PropertyChanged,
 * copies each change into CurrentValue or DetailValues, and, while the chart is on, appends the
 * current value to ChartSeries on the UI dispatcher. Changing the selection moves the
 * subscription, rebuilds the value view models and either converts or clears the chart.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.DeviceConfigurator.WpfClient.Internal;
using QuaviTra.DeviceConfigurator.WpfClient.Services;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Live;
using softaware.ViewPort.Core;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

public sealed class LiveMeasurementValueViewModel : NotifyPropertyChanged, IDisposable
{
    private readonly IEnumerable<IMeasurementValue> measurementValues;
    /// <summary>
    /// Tick count used as time zero for chart points; each point's time is the number of ticks
    /// elapsed since this value.
    /// </summary>
    private long chartStartTicks;
    /// <summary>
    /// Set by Dispose so that change notifications still arriving afterwards are ignored.
    /// </summary>
    private bool disposing;

    private bool showChart;
    public ObservableCollection<ChartData<double>> ChartSeries { get; } = [];

    private DataPointViewModel? selectedMeasurand;

    private List<DataPointViewModel> availableMeasurands = new();

    private int selectedPrecision;

    public LiveMeasurementValueViewModel(IEnumerable<IMeasurementValue> measurementValues, MVCode? selectionHint = null)
    {
        this.measurementValues = measurementValues ?? throw new ArgumentNullException(nameof(measurementValues));

        InitializeMeasurands(selectionHint);
        LocalizationProvider.LanguageChanged += LocalizationProvider_LanguageChanged;
    }

    public static int[] AvailablePrecisions { get; } = [0, 1, 2, 3];

    public int SelectedPrecision
    {
        get => selectedPrecision;
        set
        {
            if (SetProperty(ref selectedPrecision, value))
            {
                // The precision is stored on the measurement value itself, so reselecting that
                // value later restores it through the assignment in the SelectedMeasurand setter.
                MeasurementValue.ViewPrecision = value;

                CurrentValue?.Precision = value;
                DetailValues?.Precision = value;
            }
        }
    }

    public ValueViewModel? CurrentValue { get; private set; }

    public DetailValuesViewModel? DetailValues { get; private set; }

    public bool ShowChart
    {
        get => showChart;
        set => SetProperty(ref showChart, value);
    }

    public DataPointViewModel? SelectedMeasurand
    {
        get => selectedMeasurand;
        set
        {
            // A null value, from an empty list or from the view clearing its selection, keeps the
            // current selection.
            if (value == null)
            {
                return;
            }

            // Set only when the new item has the same data point id as the current one, so the
            // same data point is shown as another measurand; the chart points are then converted
            // instead of discarded.
            MVCode? previousSelection = null;

            if (value.DataPoint.Id == selectedMeasurand?.DataPoint.Id)
            {
                previousSelection = selectedMeasurand.DataPoint.Measurand;
            }

            ((INotifyPropertyChanged)MeasurementValue)?.PropertyChanged -= MeasurementValue_PropertyChanged;

            // The handler is removed above, before the field changes, because MeasurementValue is
            // looked up from selectedMeasurand; once the field changes, the old value could no
            // longer be found to unsubscribe from. After the change, the lookup returns the newly
            // selected value, which gets the handler below.
            if (SetProperty(ref selectedMeasurand, value))
            {
                InitValues();

                if (previousSelection.HasValue)
                {
                    // ToArray takes a snapshot because ConvertCurrentChartValues clears
                    // ChartSeries before refilling it.
                    ConvertCurrentChartValues(previousSelection.Value, value.DataPoint.Measurand, ChartSeries.ToArray());
                }
                else
                {
                    ChartSeries.Clear();
                }

                RaisePropertyChanged(() => SelectedMeasurand);
                // Takes the precision last stored on the newly selected value and pushes it into
                // the freshly created value view models.
                SelectedPrecision = MeasurementValue.ViewPrecision;
            }

            ((INotifyPropertyChanged)MeasurementValue)?.PropertyChanged += MeasurementValue_PropertyChanged;
        }
    }

    public ListCollectionView AvailableMeasurands { get; private set; } = null!;

    public bool HasOnlyOneAvailableMeasurand => measurementValues.Count() == 1;

    /// <summary>
    /// Resolves the value whose data point id and measurand both match the selection; this is null
    /// when nothing is selected, and SingleOrDefault throws if two values match.
    /// </summary>
    private IMeasurementValue MeasurementValue => measurementValues.SingleOrDefault(m =>
        m.DataPoint.Id == selectedMeasurand?.DataPoint.Id &&
        m.DataPoint.Measurand == selectedMeasurand?.DataPoint.Measurand)!;

    public void ToggleChart(bool show, long startTicks)
    {
        // Points are dropped on every toggle, whether shown or hidden, so a chart always restarts
        // empty against the new start ticks.
        ChartSeries.Clear();

        chartStartTicks = startTicks;
        ShowChart = show;
    }

    public void TrySelect(MVCode measurandToSelect)
    {
        var newSelection = availableMeasurands.FirstOrDefault(p => p.DataPoint.Measurand == measurandToSelect);

        if (newSelection != null)
        {
            SelectedMeasurand = newSelection;
        }
    }

    public void Dispose()
    {
        disposing = true;
        DisposeValues();

        LocalizationProvider.LanguageChanged -= LocalizationProvider_LanguageChanged;
        ((INotifyPropertyChanged)MeasurementValue)?.PropertyChanged -= MeasurementValue_PropertyChanged;
    }

    public void DisposeValues()
    {
        CurrentValue?.Dispose();
        DetailValues?.Dispose();
    }

    private void InitValues()
    {
        DisposeValues();

        // The warning lambdas read MeasurementValue on each call, so they follow later changes of
        // the limits. With WarningMin 10 and WarningMax 90, a current value of 95 flags the actual
        // and max entries, 5 flags actual and min, and 50 flags none; SuppressLiveValueWarning
        // turns all of them off.
        CurrentValue = new ValueViewModel("MeasurementValue_Label_Actual", MeasurementValue.CurrentValue,
            SelectedPrecision,
            () => !MeasurementValue.SuppressLiveValueWarning && (
                MeasurementValue.CurrentValue <= MeasurementValue.WarningMin ||
                MeasurementValue.CurrentValue >= MeasurementValue.WarningMax),
            null);

        // The average never warns, and a reset command is offered only when the measurement value
        // supports resetting min and max.
        DetailValues = new DetailValuesViewModel(
            new DetailValueViewModel("MeasurementValue_Label_Min", MeasurementValue.MinValue,
                () => !MeasurementValue.SuppressLiveValueWarning &&
                      MeasurementValue.CurrentValue <= MeasurementValue.WarningMin),
            new DetailValueViewModel("MeasurementValue_Label_Max", MeasurementValue.MaxValue,
                () => !MeasurementValue.SuppressLiveValueWarning &&
                      MeasurementValue.CurrentValue >= MeasurementValue.WarningMax),
            new DetailValueViewModel("MeasurementValue_Label_Average", MeasurementValue.AvgValue, () => false),
            SelectedPrecision, MeasurementValue.HasMinMaxReset ? () => MeasurementValue.ResetMinMax() : null);

        RaisePropertyChanged(() => CurrentValue);
        RaisePropertyChanged(() => DetailValues);
    }

    private void MeasurementValue_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (disposing)
        {
            return;
        }

        if (e.PropertyName == nameof(MeasurementValue.MaxValue))
        {
            DetailValues!.Max.Value = MeasurementValue.MaxValue;
        }

        if (e.PropertyName == nameof(MeasurementValue.MinValue))
        {
            DetailValues!.Min.Value = MeasurementValue.MinValue;
        }

        if (e.PropertyName == nameof(MeasurementValue.CurrentValue))
        {
            CurrentValue!.Value = MeasurementValue.CurrentValue;
        }

        if (e.PropertyName == nameof(MeasurementValue.AvgValue))
        {
            DetailValues!.Avg.Value = MeasurementValue.AvgValue;
        }


        if (ShowChart)
        {
            // Chart points are added to the ObservableCollection on the UI dispatcher because
            // notifications may come from another thread; Invoke blocks the notifying thread until
            // the point is added, and nothing is added when there is no application.
            Application.Current?.Dispatcher?.Invoke(() =>
            {
                // The DateTime carries only the elapsed ticks; a point 5 seconds after the chart
                // start gets a time of day of 00:00:05.
                var serieTime = new DateTime(DateTime.UtcNow.Ticks - chartStartTicks);

                ChartSeries.Add(new ChartData<double>(MeasurementValue.CurrentValue, serieTime));
            });
        }
    }

    private void LocalizationProvider_LanguageChanged(string obj)
    {
        InitializeMeasurands(null);
    }

    private void InitializeMeasurands(MVCode? selectionHint)
    {
        availableMeasurands = measurementValues.Select(m => new DataPointViewModel(m.DataPoint)).ToList();

        AvailableMeasurands = new ListCollectionView(availableMeasurands);

        if (availableMeasurands.Any(x => x.IsMainMeasurand))
        {
            AvailableMeasurands.GroupDescriptions.Add(new PropertyGroupDescription(nameof(DataPointViewModel.MeasurandClass)));
        }

        // The selection falls back from the current selection, to the first item with the hinted
        // measurand, to the first item; an empty list yields null, which the setter ignores.
        SelectedMeasurand = selectedMeasurand ?? availableMeasurands.FirstOrDefault(x => x.DataPoint.Measurand == selectionHint) ?? availableMeasurands.FirstOrDefault();

        RaisePropertyChanged(nameof(AvailableMeasurands));
    }

    private void ConvertCurrentChartValues(MVCode source, MVCode destination,
        ChartData<double>[]? currentSeries)
    {
        if (currentSeries is [])
        {
            return;
        }

        // Values are converted from the previous measurand to the new one while timestamps are
        // kept, so the chart continues without a gap.
        var convertedSeries = currentSeries!
            .Select(serie => new ChartData<double>(
                MVConverter.ConvertMeasurement(source, destination, serie.Value), serie.TimeStamp)).ToList();

        ChartSeries.Clear();
        ChartSeries.AddRange(convertedSeries);
    }
}
