using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using QuaviTra.DeviceConfigurator.WpfClient.Validation;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Util;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;

/// <summary>
/// Selection of the data point of an output or display line among the ones the device offers.
/// </summary>
public class SelectableDataPointViewModel : DirtyHandlingNotifyPropertyChanged, ISelectableDataPoint
{
    private readonly ISelectableDataPoint selectableDataPoint;
    private DataPointViewModel selectedDataPoint;

    protected SelectableDataPointViewModel(ISelectableDataPoint selectableDataPoint, bool hasRangeVisualization)
    {
        this.selectableDataPoint = selectableDataPoint;
        HasRangeVisualization = hasRangeVisualization;
        AvailableDataPoints = selectableDataPoint.AvailableDataPoints.Select(d => new DataPointViewModel(d)).ToList();
        selectedDataPoint = FindDataPoint(selectableDataPoint.SelectedDataPoint);
    }

    public bool HasRangeVisualization { get; }

    public IReadOnlyCollection<DataPointViewModel> AvailableDataPoints { get; }

    /// <summary>
    /// Another selection whose measurand must be of a different class than this one's, or null.
    /// </summary>
    public ISelectableDataPoint DifferentMVClassNeeded { get; set; }

    [DifferentMVClassValidation(nameof(DifferentMVClassNeeded),
        ErrorMessageResourceType = typeof(Strings),
        ErrorMessageResourceName = "Validation_DifferentMVClass")]
    public DataPointViewModel SelectedDataPoint
    {
        get => selectedDataPoint;
        set
        {
            var oldMeasurand = selectedDataPoint?.DataPoint.Measurand;
            if (value != null && TrackSetProperty(ref selectedDataPoint, value))
            {
                selectableDataPoint.SelectedDataPoint = value.DataPoint;
                SelectedDataPointChanged(oldMeasurand, value.DataPoint.Measurand);
            }
        }
    }

    public float DataPointMeasurandLowerBound => (float)(selectedDataPoint?.DataPoint.MeasurandLimit?.Lower ?? float.MinValue);

    public float DataPointMeasurandUpperBound => (float)(selectedDataPoint?.DataPoint.MeasurandLimit?.Upper ?? float.MaxValue);

    IReadOnlyCollection<IDataPointConfiguration> ISelectableDataPoint.AvailableDataPoints => selectableDataPoint.AvailableDataPoints;

    IDataPointConfiguration ISelectableDataPoint.SelectedDataPoint
    {
        get => selectedDataPoint?.DataPoint;
        set => SelectDataPoint(value);
    }

    /// <summary>
    /// Selects the offered data point <paramref name="dataPoint"/>; an unknown one changes nothing.
    /// </summary>
    public void SelectDataPoint(IDataPointConfiguration dataPoint)
    {
        var dataPointViewModel = AvailableDataPoints.FirstOrDefault(d => d.DataPoint == dataPoint);
        if (dataPointViewModel != null)
        {
            SelectedDataPoint = dataPointViewModel;
        }
    }

    /// <summary>
    /// Called after the selection changed; <paramref name="oldMeasurand"/> is null when nothing was
    /// selected before.
    /// </summary>
    public virtual void SelectedDataPointChanged(MVCode? oldMeasurand, MVCode newMeasurand)
    {
        if (oldMeasurand.HasValue)
        {
            SelectedDataPointChanged(oldMeasurand.Value, newMeasurand);
        }

        RaisePropertyChanged(nameof(DataPointMeasurandLowerBound));
        RaisePropertyChanged(nameof(DataPointMeasurandUpperBound));
    }

    /// <summary>
    /// Called after the selection changed from one measurand to another.
    /// </summary>
    public virtual void SelectedDataPointChanged(MVCode oldMeasurand, MVCode newMeasurand)
    {
    }

    private DataPointViewModel FindDataPoint(IDataPointConfiguration dataPoint)
    {
        if (dataPoint == null)
        {
            return null;
        }

        return AvailableDataPoints.FirstOrDefault(d => d.DataPoint == dataPoint) ?? new DataPointViewModel(dataPoint);
    }
}
