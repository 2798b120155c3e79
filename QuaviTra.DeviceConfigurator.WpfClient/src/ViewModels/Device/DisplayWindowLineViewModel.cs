/*
 * Edits one display window line: whether it is enabled, its precision, and its range-bar limits
 * for the selected measurand. Changes go straight into the wrapped IDisplayWindowLine. The
 * range-bar limits are cached in fields and written back per measurand with SetLimit. The lower
 * and upper limits bound each other, so a change to one raises a property change on the other to
 * re-run its validation. A new data point reloads the limits and checks the precision.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;
using QuaviTra.DeviceConfigurator.WpfClient.Validation;
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using QuaviTra.Measurement;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

public partial class DisplayWindowLineViewModel : SelectableDataPointViewModel<DisplayWindowLineViewModel>
{
    private readonly IDisplaySettings displaySettings;
    /// <summary>
    /// Cached values for the currently selected measurand. InitRangeBarLimits loads them and
    /// UpdateRangeBarLimits stores them back.
    /// </summary>
    private float rangeBarLowerLimit;
    private float rangeBarUpperLimit;

    public IDisplayWindowLine DisplayWindowLine { get; }

    /// <summary>
    /// The valid precisions depend on the measurand, so the list is refreshed when the data point
    /// changes.
    /// </summary>
    public IReadOnlyCollection<int> AvailablePrecisions =>
        displaySettings.GetAvailablePrecisions(SelectedDataPoint.DataPoint.Measurand);

    public bool IsEnabled
    {
        get => DisplayWindowLine.Enabled;
        set
        {
            HandleDirtyInfo(nameof(IsEnabled), DisplayWindowLine.Enabled, value);
            DisplayWindowLine.Enabled = value;
            RaisePropertyChanged(nameof(IsEnabled));
        }
    }

    public bool HasRangeBarSettings { get; }

    public int Precision
    {
        get => DisplayWindowLine.Precision;
        set
        {
            HandleDirtyInfo(nameof(Precision), DisplayWindowLine.Precision, value);
            // The int is truncated to a byte by an unchecked cast. The values come from
            // AvailablePrecisions.
            DisplayWindowLine.Precision = (byte)value;
            RaisePropertyChanged(nameof(Precision));
        }
    }

    /// <summary>
    /// Example: with a measurand range of 0–100 and an upper limit of 60, the lower limit may lie
    /// in 0–60, and the upper limit in max(0, lower)–100.
    /// </summary>
    public float RangeBarLowerLimitLowerBound => DataPointMeasurandLowerBound;
    public float RangeBarLowerLimitUpperBound => Math.Min(DataPointMeasurandUpperBound, RangeBarUpperLimit);

    [DynamicRangeValidation(
        nameof(RangeBarLowerLimitLowerBound),
        nameof(RangeBarLowerLimitUpperBound),
        nameof(HasRangeBarSettings),
        ErrorMessageResourceType = typeof(Strings),
        ErrorMessageResourceName = nameof(Strings.Common_Value_Validation_NewLine))]
    public float RangeBarLowerLimit
    {
        get => rangeBarLowerLimit;
        set
        {
            // TrackSetProperty returns true only for a real change. Only then is the device line
            // updated and the other limit re-raised, because its bound depends on this value.
            if (TrackSetProperty(ref rangeBarLowerLimit, value))
            {
                UpdateRangeBarLimits();
                RaisePropertyChanged(nameof(RangeBarUpperLimit));
            }
        }
    }

    public float RangeBarUpperLimitLowerBound => Math.Max(DataPointMeasurandLowerBound, RangeBarLowerLimit);
    public float RangeBarUpperLimitUpperBound => DataPointMeasurandUpperBound;

    [DynamicRangeValidation(
        nameof(RangeBarUpperLimitLowerBound),
        nameof(RangeBarUpperLimitUpperBound),
        nameof(HasRangeBarSettings),
        ErrorMessageResourceType = typeof(Strings),
        ErrorMessageResourceName = nameof(Strings.Common_Value_Validation_NewLine))]
    public float RangeBarUpperLimit
    {
        get => rangeBarUpperLimit;
        set
        {
            if (TrackSetProperty(ref rangeBarUpperLimit, value))
            {
                UpdateRangeBarLimits();
                RaisePropertyChanged(nameof(RangeBarLowerLimit));
            }
        }
    }

    public override void SelectedDataPointChanged(MVCode? oldMeasurand, MVCode newMeasurand)
    {
        // The base call runs first, so SelectedDataPoint already holds the new measurand when
        // limits and precision are reloaded.
        base.SelectedDataPointChanged(oldMeasurand, newMeasurand);
        InitRangeBarLimits();
        InitPrecision();
    }

    private void UpdateRangeBarLimits()
    {
        DisplayWindowLine?.RangeBarLimits?.SetLimit(SelectedDataPoint.DataPoint.Measurand, rangeBarLowerLimit, rangeBarUpperLimit);
    }

    /// <summary>
    /// When the current precision is not offered for the new measurand, the first available one is
    /// chosen through the setter, which marks the line dirty.
    /// </summary>
    private void InitPrecision()
    {
        if (displaySettings?.HasAvailablePrecisions ?? false)
        {
            if (!AvailablePrecisions.Contains(Precision))
            {
                Precision = AvailablePrecisions.First();
            }

            RaisePropertyChanged(nameof(AvailablePrecisions));
        }
    }

    private void InitRangeBarLimits()
    {
        // Fields are written directly so that loading a measurand's stored limits neither marks
        // the line dirty nor writes them back through SetLimit.
        if (DisplayWindowLine?.RangeBarLimits != null)
        {
            var limit = DisplayWindowLine.RangeBarLimits.GetLimit(SelectedDataPoint.DataPoint.Measurand);
            rangeBarLowerLimit = limit.lowerLimit;
            rangeBarUpperLimit = limit.upperLimit;
            RaisePropertyChanged(() => RangeBarLowerLimit);
            RaisePropertyChanged(() => RangeBarUpperLimit);
        }
    }
}
