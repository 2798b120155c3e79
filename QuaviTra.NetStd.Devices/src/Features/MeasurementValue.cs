/*
 * Holds one live measurement for data binding. Each reading set on CurrentValue is rounded to the
 * view precision. When it changes, and unless a device-side variant supplies that statistic, it
 * updates a running average, maximum and minimum; with a variant, UpdateVariants copies the
 * variant's value instead. Every setter goes through SetValue, which notifies only on a real
 * change and queues each notification to the thread pool. An unchanged reading re-raises
 * CurrentValue once ForceValueChangedEventTimeout has passed, so views keep refreshing.
 */
using Microsoft.Extensions.Logging;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features;



internal class MeasurementValue : IMeasurementValue
{
    private static readonly Microsoft.Extensions.Logging.ILogger Logger = QuaviTra.NetStd.Communication.Logging.LogManager.GetLogger(nameof(EEComplexDevice));

    /// <summary>
    /// Current dewpoint and dewpoint-temperature reset implementation requires a constant resent to device.
    /// This is typically done in receive value event.
    /// To avoid flooding of views it only refreshes the avg value at a slower rate.
    /// The coefficient may be changed from the outside to achieve a faster visual response.
    /// </summary>
    private readonly double _avgFilterCoefficient = 10.0;
    private int _viewPrecision = 1;
    private double _min = double.NaN;
    private double _max = double.NaN;
    private double _avg = double.NaN;
    private double _curr = double.NaN;
    private DateTime _lastTimeValueChangedEvent = DateTime.Now;

    /// <summary>
    /// Throws on a null data point. Measurands from Pressure through AvgFlowSpd, plus VolFlowStd,
    /// get precision 0, and all others get 2.
    /// </summary>
    internal MeasurementValue(IDataPointConfiguration dataPoint)
    {
        DataPoint = dataPoint
            ?? throw new ArgumentNullException(nameof(dataPoint));
        Unit = dataPoint.Measurand;

        // Set view precision
        _viewPrecision
            = dataPoint.Measurand is >= QuaviTra.Measurement.MVCode.Pressure and <= QuaviTra.Measurement.MVCode.AvgFlowSpd or QuaviTra.Measurement.MVCode.VolFlowStd
            ? 0 : 2;
    }

    public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// The value will also be updated if value does not change for the specified time interval.
    /// Needed for update of avg value.
    /// </summary>
    /// Declared as static to keep all instances in sync.
    public static TimeSpan ForceValueChangedEventTimeout { get; set; } = new TimeSpan(hours: 0, minutes: 0, seconds: 1);

    public double AvgValue
    {
        get => _avg;
        set => SetValue(ref _avg, ApplyViewPrecision(value));
    }

    public double CurrentValue
    {
        get => _curr;
        set
        {
            // SetValue compares the rounded reading, so readings that round alike take the
            // forced-event branch, for example 20.41 and 20.44 at precision 1.
            if (SetValue(ref _curr, ApplyViewPrecision(value)))
            {
                _lastTimeValueChangedEvent = DateTime.Now;
                // NaN and -999 readings are still stored and announced, but they do not enter the
                // statistics.
                if (!double.IsNaN(_curr) && _curr != -999)
                {
                    // The first valid reading seeds the average, and each later one moves it a
                    // tenth of the way. Average 20 and reading 30 give 0.9*20 + 0.1*30 = 21. The
                    // result is rounded again, so at precision 0 a reading of 24 gives 20.4, which
                    // rounds back to 20.
                    if (VariantAvg == null)
                        AvgValue = double.IsNaN(_avg) ? _curr : ((_avgFilterCoefficient - 1) / _avgFilterCoefficient * _avg) + ((1 / _avgFilterCoefficient) * _curr);

                    if (VariantMax == null)
                        MaxValue = double.IsNaN(_max) ? _curr : Math.Max(_curr, _max);

                    if (VariantMin == null)
                        MinValue = double.IsNaN(_min) ? _curr : Math.Min(_curr, _min);
                }
            }
            // Force event if value stays the same
            else if (_lastTimeValueChangedEvent < DateTime.Now - ForceValueChangedEventTimeout)
            {
                // Reached only for an unchanged reading whose last event is older than the shared
                // timeout, 1 s by default. Resetting the timestamp makes the next forced event
                // wait a full timeout.
                Logger.LogTrace("Forcing {mv} change event after {time}ms", DataPoint.Measurand, (DateTime.Now - _lastTimeValueChangedEvent).TotalMilliseconds);
                _lastTimeValueChangedEvent = DateTime.Now;
                FirePropertyChanged(nameof(CurrentValue));
            }
        }
    }

    public IDataPointConfiguration DataPoint { get; }

    public bool HasAvgReset => VariantAvg?.IsResetAvailable ?? false;

    public bool HasMinMaxReset => (VariantMin?.IsResetAvailable ?? false) || (VariantMax?.IsResetAvailable ?? false);

    public double MaxValue
    {
        get => _max;
        set => SetValue(ref _max, ApplyViewPrecision(value));
    }

    public double MinValue
    {
        get => _min;
        set => SetValue(ref _min, ApplyViewPrecision(value));
    }

    public QuaviTra.Measurement.MVCode Unit { get; }
    public Measurement.IMeasurementVariantValue? VariantAvg { get; set; }
    public Measurement.IMeasurementVariantValue? VariantMax { get; set; }
    public Measurement.IMeasurementVariantValue? VariantMin { get; set; }

    public int ViewPrecision
    {
        get => _viewPrecision;
        set
        {
            // A requested precision above 3 is stored as 3. Stored values are not re-rounded; the
            // notifications only make bound views read them again.
            if (SetValue(ref _viewPrecision, Math.Min(value, 3)))
            {
                FirePropertyChanged(nameof(AvgValue));
                FirePropertyChanged(nameof(CurrentValue));
                FirePropertyChanged(nameof(MaxValue));
                FirePropertyChanged(nameof(MinValue));
                FirePropertyChanged(nameof(WarningMax));
                FirePropertyChanged(nameof(WarningMin));
            }
        }
    }

    /// <summary>
    /// Both limits at 0.0 count as no warning configured.
    /// </summary>
    public bool SuppressLiveValueWarning => (WarningMax == 0.0 && WarningMin == 0.0) || DataPoint.SuppressLiveValueWarning;
    public double WarningMax => DataPoint.WarningMax;

    public double WarningMin => DataPoint.WarningMin;

    public async Task ResetAvg()
    {
        await (VariantAvg?.Reset() ?? Task.CompletedTask);
    }

    public async Task ResetMinMax()
    {
        // Min is reset before max, and an exception from the first skips the second.
        await (VariantMin?.Reset() ?? Task.CompletedTask);
        await (VariantMax?.Reset() ?? Task.CompletedTask);
    }

    public void UpdateVariants()
    {
        // CurrentValue leaves statistics that have a variant untouched, so this call is their only
        // update path.
        if (VariantAvg != null)
            AvgValue = VariantAvg.Value;

        if (VariantMax != null)
            MaxValue = VariantMax.Value;

        if (VariantMin != null)
            MinValue = VariantMin.Value;
    }

    private double ApplyViewPrecision(double value)
    {
        // NaN passes through unchanged.
        if (!double.IsNaN(value))
            return Math.Round(value, _viewPrecision);
        return value;
    }

    private void FirePropertyChanged(string propertyName)
    {
        // Handlers run later on pool threads, so they may run out of order or see newer values
        // than the change that queued them.
        if (PropertyChanged != null)
        {
            // Run event delegate execution in thread-pool to use system context and avoid overrun of caller
            _ = System.Threading.ThreadPool.QueueUserWorkItem(
                (state) => PropertyChanged.RaiseEach(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName)));
        }
    }

    private bool SetValue<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
    {
        // double.Equals treats NaN as equal to NaN, so setting NaN over NaN raises nothing. The
        // caller's member name becomes the notified property name.
        if (!field!.Equals(value))
        {
            field = value;
            FirePropertyChanged(propertyName!);
            return true;
        }
        return false;
    }
}
