/*
 * Presents one analog output port's configuration for editing. Most setters write through to the
 * configuration object, record a dirty entry and raise change notifications. The port has a
 * measurement range, an analog output range and, when a combined output exists, a second analog
 * range. A constant output value is cached in three forms, one for each range. Whenever a value or
 * a range changes, UpdateConstantOutputValues maps the form that is the source for the current
 * constant mode linearly onto the other forms. Validation bounds are looked up by output mode, so
 * changing the mode re-notifies the values that depend on it.
 */
using QuaviTra.DeviceConfigurator.WpfClient.Settings;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using QuaviTra.DeviceConfigurator.WpfClient.Validation;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.Features;
using System;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public class AnalogOutputViewModel : SelectableDataPointViewModel<AnalogOutputViewModel>, IPersistableExpander
    {
        /// <summary>
        /// Number of decimals kept on the interpolated offset; the lower target bound is added
        /// after rounding, so a result such as 4 + 5.28 becomes 9.3.
        /// </summary>
        private const int ConstantValuesRoundDigits = 1;
        /// <summary>
        /// Starts true; turning it off also unchecks the override (see IsAnalogOutOverrideEnabled).
        /// </summary>
        private bool analogOutOverrideEnabled = true;
        /// <summary>
        /// Holds the override value even while no override is set in the configuration, so
        /// rechecking the override restores the last entered number.
        /// </summary>
        private float analogOutOverrideValue;
        /// <summary>
        /// Cached constant value in the analog range; only the field changes when it is derived,
        /// and the configuration is written only when the user edits it.
        /// </summary>
        private float constOutputValueAnalog;
        /// <summary>
        /// Cached constant value in the combined output's analog range; stays 0 when there is no
        /// combined output until an interpolation runs.
        /// </summary>
        private float constOutputValueAnalogCombined;
        /// <summary>
        /// Cached constant value in the measurement range.
        /// </summary>
        private float constOutputValueMeasurement;
        private readonly ApplicationSettings applicationSettings;

        /// <summary>
        /// Throws ArgumentNullException for a null configuration or settings; the expander state is
        /// read with false as the default.
        /// </summary>
        public AnalogOutputViewModel(IAnalogOutputConfiguration configuration,
            ApplicationSettings applicationSettings) : base(configuration, false)
        {
            AnalogOutputConfiguration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            this.applicationSettings = applicationSettings ?? throw new ArgumentNullException(nameof(applicationSettings));

            // A missing override yields 0 here.
            analogOutOverrideValue = AnalogOutputConfiguration.AnalogOutOverride.GetValueOrDefault();

            // The analog and measurement caches both start from the single stored
            // ConstantOutputValue; the update below then recomputes whichever one is derived for
            // the current constant mode, and in mode None both stay equal to the stored value.
            constOutputValueAnalog = AnalogOutputConfiguration.ConstantOutputValue;
            constOutputValueAnalogCombined = AnalogOutputConfiguration.CombinedAnalogOutput?.ConstantOutputValue ?? 0f;
            constOutputValueMeasurement = AnalogOutputConfiguration.ConstantOutputValue;

            // Must run after the caches are seeded, because it reads them as interpolation inputs.
            UpdateConstantOutputValues();
            Expanded = applicationSettings.GetExpanderState(ExpanderId, false);
        }

        public IAnalogOutputConfiguration AnalogOutputConfiguration { get; }

        /// <summary>
        /// Tests only the Check flag, so it can be true together with ShowMeasurementRangeWarning.
        /// </summary>
        public bool CheckMeasurementRange
        {
            get => AnalogOutputConfiguration
                .CheckMeasurementRangeMode.HasFlag(CheckOutputMeasurementRangeMode.Check);
        }

        public bool Expanded { get; set; }

        /// <summary>
        /// Key for the persisted expander state, formed from the type name and the port id, for
        /// example "AnalogOutputViewModel_3" for port 3.
        /// </summary>
        public string ExpanderId => $"{nameof(AnalogOutputViewModel)}_"
            + $"{AnalogOutputConfiguration.PortId}";

        public bool ShowMeasurementRangeWarning
        {
            get => AnalogOutputConfiguration
                .CheckMeasurementRangeMode.HasFlag(CheckOutputMeasurementRangeMode.Warn);
        }

        public bool IsWriteable
        {
            get => !AnalogOutputConfiguration.IsReadOnly;
        }

        public bool IsAnalogOutOverrideEnabled
        {
            get => analogOutOverrideEnabled;
            set
            {
                // Unchecking runs only when the value really changed to false, which clears the
                // configured override through IsAnalogOutOverrideChecked.
                if (SetProperty(ref analogOutOverrideEnabled, value) 
                    && value == false)
                {
                    IsAnalogOutOverrideChecked = false;
                }
            }
        }

        public string MeasurementRangeWarningText
        {
            get => AnalogOutputConfiguration.MeasurementRangeWarningText;
        }

        public AnalogOutputMode SelectedAnalogOutputMode
        {
            get => AnalogOutputConfiguration.Mode;
            set
            {
                if (AnalogOutputConfiguration.Mode != value)
                {
                    HandleDirtyInfo(nameof(SelectedAnalogOutputMode),
                        SelectedAnalogOutputMode,
                        value);

                    // The analog and error indication bounds are indexed by Mode, so the
                    // properties validated against them are re-notified after the mode is stored.
                    AnalogOutputConfiguration.Mode = value;
                    RaisePropertyChanged(nameof(SelectedAnalogOutputMode));
                    RaisePropertyChanged(nameof(AnalogOutMin));
                    RaisePropertyChanged(nameof(AnalogOutMax));
                    RaisePropertyChanged(nameof(ConstantOutputValueAnalog));
                    RaisePropertyChanged(nameof(ErrorIndicationValue));
                }
            }
        }

        [DynamicRangeValidation(
            nameof(DataPointMeasurandLowerBound),
            nameof(DataPointMeasurandUpperBound),
            nameof(CheckMeasurementRange),
            ErrorMessageResourceType = typeof(Strings),
            ErrorMessageResourceName = "Common_Value_Validation")]
        public float MeasurementRangeMin
        {
            get => AnalogOutputConfiguration.MeasurementRangeMin;
            set
            {
                // Unlike the mode setter, this one has no equality check, so every assignment
                // records dirty info and re-interpolates the constant values.
                HandleDirtyInfo(nameof(MeasurementRangeMin), MeasurementRangeMin, value);
                AnalogOutputConfiguration.MeasurementRangeMin = value;
                RaisePropertyChanged(() => MeasurementRangeMin);
                UpdateConstantOutputValues();
            }
        }

        [DynamicRangeValidation(
            nameof(DataPointMeasurandLowerBound),
            nameof(DataPointMeasurandUpperBound),
            nameof(CheckMeasurementRange),
            ErrorMessageResourceType = typeof(Strings),
            ErrorMessageResourceName = "Common_Value_Validation")]
        public float MeasurementRangeMax
        {
            get => AnalogOutputConfiguration.MeasurementRangeMax;
            set
            {
                HandleDirtyInfo(nameof(MeasurementRangeMax), MeasurementRangeMax, value);
                AnalogOutputConfiguration.MeasurementRangeMax = value;
                RaisePropertyChanged(() => MeasurementRangeMax);
                UpdateConstantOutputValues();
            }
        }

        [DynamicRangeValidation(
            nameof(AnalogOutLowerBound),
            nameof(AnalogOutUpperBound),
            nameof(IsWriteable),
            ErrorMessageResourceType = typeof(Strings),
            ErrorMessageResourceName = "Common_Value_Validation")]
        public float AnalogOutMin
        {
            get => AnalogOutputConfiguration.AnalogOutMin;
            set
            {
                HandleDirtyInfo(nameof(AnalogOutMin), AnalogOutMin, value);
                AnalogOutputConfiguration.AnalogOutMin = value;
                RaisePropertyChanged(() => AnalogOutMin);
                UpdateConstantOutputValues();
            }
        }

        [DynamicRangeValidation(
            nameof(AnalogOutLowerBoundCombined),
            nameof(AnalogOutUpperBoundCombined),
            nameof(IsWriteable),
            ErrorMessageResourceType = typeof(Strings),
            ErrorMessageResourceName = "Common_Value_Validation")]
        public float AnalogOutMinCombined
        {
            // Reads 0 when no combined output exists; the setter then does nothing.
            get => AnalogOutputConfiguration.CombinedAnalogOutput?.AnalogOutMin ?? 0f;
            set
            {
                if (AnalogOutputConfiguration.CombinedAnalogOutput != null)
                {
                    HandleDirtyInfo(nameof(AnalogOutMinCombined), AnalogOutMinCombined, value);
                    AnalogOutputConfiguration.CombinedAnalogOutput.AnalogOutMin = value;
                    RaisePropertyChanged(() => AnalogOutMinCombined);
                    // Passing true makes the combined analog value the source when the constant
                    // mode is AnalogValue; in Measurement mode the flag has no effect.
                    UpdateConstantOutputValues(true);
                }
            }
        }

        [DynamicRangeValidation(
            nameof(AnalogOutLowerBound),
            nameof(AnalogOutUpperBound),
            nameof(IsWriteable),
            ErrorMessageResourceType = typeof(Strings),
            ErrorMessageResourceName = "Common_Value_Validation")]
        public float AnalogOutMax
        {
            get => AnalogOutputConfiguration.AnalogOutMax;
            set
            {
                HandleDirtyInfo(nameof(AnalogOutMax), AnalogOutMax, value);
                AnalogOutputConfiguration.AnalogOutMax = value;
                RaisePropertyChanged(() => AnalogOutMax);
                UpdateConstantOutputValues();
            }
        }

        [DynamicRangeValidation(
            nameof(AnalogOutLowerBoundCombined),
            nameof(AnalogOutUpperBoundCombined),
            nameof(IsWriteable),
            ErrorMessageResourceType = typeof(Strings),
            ErrorMessageResourceName = "Common_Value_Validation")]
        public float AnalogOutMaxCombined
        {
            get => AnalogOutputConfiguration.CombinedAnalogOutput?.AnalogOutMax ?? 0f;
            set
            {
                if (AnalogOutputConfiguration.CombinedAnalogOutput != null)
                {
                    HandleDirtyInfo(nameof(AnalogOutMaxCombined), AnalogOutMaxCombined, value);
                    AnalogOutputConfiguration.CombinedAnalogOutput.AnalogOutMax = value;
                    RaisePropertyChanged(() => AnalogOutMaxCombined);
                    UpdateConstantOutputValues(true);
                }
            }
        }

        public float AnalogOutLowerBound => AnalogOutputConfiguration.AnalogOutLimit[SelectedAnalogOutputMode].Lower;
        public float AnalogOutUpperBound => AnalogOutputConfiguration.AnalogOutLimit[SelectedAnalogOutputMode].Upper;
        /// <summary>
        /// Without a combined output the bounds widen to float.MinValue and float.MaxValue, so
        /// range validation cannot fail on them.
        /// </summary>
        public float AnalogOutLowerBoundCombined =>
            AnalogOutputConfiguration.CombinedAnalogOutput?.AnalogOutLimit[
                AnalogOutputConfiguration.CombinedAnalogOutput.Mode].Lower ?? float.MinValue;
        public float AnalogOutUpperBoundCombined =>
            AnalogOutputConfiguration.CombinedAnalogOutput?.AnalogOutLimit[
                AnalogOutputConfiguration.CombinedAnalogOutput.Mode].Upper ?? float.MaxValue;

        public bool IsAnalogOutOverrideChecked
        {
            get => AnalogOutputConfiguration.AnalogOutOverride.HasValue;
            set
            {
                HandleDirtyInfo(nameof(IsAnalogOutOverrideChecked),
                    IsAnalogOutOverrideChecked, value);
                // Checking copies the retained field value into the configuration, and unchecking
                // sets the override to null; HasValue on that nullable is what the getter reports.
                AnalogOutputConfiguration.AnalogOutOverride = value
                    ? AnalogOutOverrideValue
                    : null;
                RaisePropertyChanged(nameof(IsAnalogOutOverrideChecked));
            }
        }

        public bool IsConstantMeasurementChecked
        {
            get => AnalogOutputConfiguration.ConstantOutput == AnalogConstValueType.Measurement;
            set
            {
                HandleDirtyInfo(nameof(IsConstantMeasurementChecked),
                    IsConstantMeasurementChecked,
                    value);
                // Unchecking sets None whatever the previous mode was.
                AnalogOutputConfiguration.ConstantOutput = value
                    ? AnalogConstValueType.Measurement
                    : AnalogConstValueType.None;
                RaisePropertyChanged(nameof(IsConstantMeasurementChecked));
                RaisePropertyChanged(nameof(IsConstantAnalogChecked));
                RaisePropertyChanged(nameof(ConstantOutputValueMeasurement));

                // The combined output's constant mode follows the main output's Measurement or
                // None choice.
                if (AnalogOutputConfiguration.CombinedAnalogOutput != null)
                {
                    AnalogOutputConfiguration.CombinedAnalogOutput.ConstantOutput = value
                        ? AnalogConstValueType.Measurement
                        : AnalogConstValueType.None;
                    RaisePropertyChanged(nameof(IsConstantAnalogCheckedCombined));
                    
                }
            }
        }

        public bool IsConstantAnalogChecked
        {
            get => AnalogOutputConfiguration.ConstantOutput == AnalogConstValueType.AnalogValue;
            set
            {
                HandleDirtyInfo(nameof(IsConstantAnalogChecked),
                    IsConstantAnalogChecked,
                    value);
                AnalogOutputConfiguration.ConstantOutput = value
                    ? AnalogConstValueType.AnalogValue
                    : AnalogConstValueType.None;
                RaisePropertyChanged(nameof(IsConstantMeasurementChecked));
                RaisePropertyChanged(nameof(IsConstantAnalogChecked));
                RaisePropertyChanged(nameof(ConstantOutputValueAnalog));
            }
        }

        public bool IsConstantAnalogCheckedCombined
        {
            get => AnalogOutputConfiguration.CombinedAnalogOutput?.ConstantOutput 
                == AnalogConstValueType.AnalogValue;
            set
            {
                if (AnalogOutputConfiguration.CombinedAnalogOutput != null)
                {
                    HandleDirtyInfo(nameof(IsConstantAnalogCheckedCombined),
                        IsConstantAnalogCheckedCombined,
                        value);
                    AnalogOutputConfiguration.CombinedAnalogOutput.ConstantOutput = value
                        ? AnalogConstValueType.AnalogValue
                        : AnalogConstValueType.None;

                    // A measurement constant on the main output cannot coexist with an analog
                    // constant on the combined output, so the main output drops to None.
                    if (AnalogOutputConfiguration.ConstantOutput == AnalogConstValueType.Measurement
                        && AnalogOutputConfiguration.CombinedAnalogOutput.ConstantOutput
                            == AnalogConstValueType.AnalogValue)
                    {
                        AnalogOutputConfiguration.ConstantOutput = AnalogConstValueType.None;
                        RaisePropertyChanged(nameof(IsConstantAnalogChecked));
                    }

                    RaisePropertyChanged(nameof(IsConstantMeasurementChecked));
                    RaisePropertyChanged(nameof(IsConstantAnalogCheckedCombined));
                    RaisePropertyChanged(nameof(ConstantOutputValueAnalogCombined));
                }
            }
        }

        public bool IsErrorIndication
        {
            get => AnalogOutputConfiguration.ErrorIndication;
            set
            {
                if (value != AnalogOutputConfiguration.ErrorIndication)
                {
                    // Enabling with a stored value of 0 first seeds the upper error indication
                    // bound for the current mode; the dirty entry records only the flag change,
                    // not this seeding.
                    if (value && AnalogOutputConfiguration.ErrorIndicationValue == 0f)
                    {
                        AnalogOutputConfiguration.ErrorIndicationValue = ErrorIndicationUpperBound;
                    }

                    HandleDirtyInfo(nameof(IsErrorIndication), IsErrorIndication, value);
                    AnalogOutputConfiguration.ErrorIndication = value;
                    RaisePropertyChanged(nameof(IsErrorIndication));
                    RaisePropertyChanged(nameof(ErrorIndicationValue));
                }
            }
        }

        [DynamicRangeValidation(
            nameof(ErrorIndicationLowerBound),
            nameof(ErrorIndicationUpperBound),
            nameof(IsErrorIndication),
            ErrorMessageResourceType = typeof(Strings),
            ErrorMessageResourceName = "Common_Value_Validation")]
        public float ErrorIndicationValue
        {
            get => AnalogOutputConfiguration.ErrorIndicationValue;
            set
            {
                HandleDirtyInfo(nameof(ErrorIndicationValue), ErrorIndicationValue, value);
                AnalogOutputConfiguration.ErrorIndicationValue = value;
                RaisePropertyChanged(() => ErrorIndicationValue);
            }
        }

        public float ErrorIndicationLowerBound => AnalogOutputConfiguration.ErrorIndicationLimit[SelectedAnalogOutputMode].Lower;

        public float ErrorIndicationUpperBound => AnalogOutputConfiguration.ErrorIndicationLimit[SelectedAnalogOutputMode].Upper;

        [DynamicRangeValidation(
            nameof(AnalogOutLowerBound),
            nameof(AnalogOutUpperBound),
            nameof(IsAnalogOutOverrideChecked),
            ErrorMessageResourceType = typeof(Strings),
            ErrorMessageResourceName = "Common_Value_Validation")]
        public float AnalogOutOverrideValue
        {
            get => analogOutOverrideValue;
            set
            {
                // Writes reach the configuration only when the value actually changed and the
                // override is checked; while unchecked the field just keeps the value.
                if (TrackSetProperty(ref analogOutOverrideValue, value) && IsAnalogOutOverrideChecked)
                {
                    AnalogOutputConfiguration.AnalogOutOverride = value;
                }
            }
        }

        [DynamicRangeValidation(
            nameof(DataPointMeasurandLowerBound),
            nameof(DataPointMeasurandUpperBound),
            nameof(IsConstantMeasurementChecked),
            ErrorMessageResourceType = typeof(Strings),
            ErrorMessageResourceName = "Common_Value_Validation")]
        public float ConstantOutputValueMeasurement
        {
            get => constOutputValueMeasurement;
            set
            {
                if (TrackSetProperty(ref constOutputValueMeasurement, value))
                {
                    // ConstantOutputValueAnalog writes the same configuration slot, so the stored
                    // value is whichever of the two was set last.
                    AnalogOutputConfiguration.ConstantOutputValue = value;
                    UpdateConstantOutputValues();
                }
            }
        }

        [DynamicRangeValidation(
            nameof(AnalogOutLowerBound),
            nameof(AnalogOutUpperBound),
            nameof(IsConstantAnalogChecked),
            ErrorMessageResourceType = typeof(Strings),
            ErrorMessageResourceName = "Common_Value_Validation")]
        public float ConstantOutputValueAnalog
        {
            get => constOutputValueAnalog;
            set
            {
                if (TrackSetProperty(ref constOutputValueAnalog, value))
                {
                    AnalogOutputConfiguration.ConstantOutputValue = value;
                    UpdateConstantOutputValues();
                }
            }
        }

        [DynamicRangeValidation(
            nameof(AnalogOutLowerBoundCombined),
            nameof(AnalogOutUpperBoundCombined),
            nameof(IsConstantAnalogCheckedCombined),
            ErrorMessageResourceType = typeof(Strings),
            ErrorMessageResourceName = "Common_Value_Validation")]
        public float ConstantOutputValueAnalogCombined
        {
            get => constOutputValueAnalogCombined;
            set
            {
                if (AnalogOutputConfiguration.CombinedAnalogOutput != null &&
                    TrackSetProperty(ref constOutputValueAnalogCombined, value))
                {
                    AnalogOutputConfiguration.CombinedAnalogOutput.ConstantOutputValue = value;
                    // Skipped entirely when there is no combined output, so the cache is left
                    // unchanged.
                    UpdateConstantOutputValues(true);
                }
            }
        }

        /// <summary>
        /// When the measurand changes to another of the same class, the ranges and the measurement
        /// constant are unit-converted; exceptions are swallowed, which leaves values converted
        /// before the failure as they are and the rest unconverted.
        /// </summary>
        public override void SelectedDataPointChanged(MVCode oldMeasurand,
            MVCode newMeasurand)
        {
            base.SelectedDataPointChanged(oldMeasurand,
                newMeasurand);
            if (oldMeasurand != newMeasurand &&
                !MVEnumerator.IsDifferentClass(oldMeasurand, newMeasurand))
            {
                try
                {
                    MeasurementRangeMin = (float) MVConverter.ConvertMeasurement(oldMeasurand, newMeasurand,
                        MeasurementRangeMin);
                    MeasurementRangeMax = (float) MVConverter.ConvertMeasurement(oldMeasurand, newMeasurand,
                        MeasurementRangeMax);
                    // In AnalogValue mode the measurement constant is derived and not converted:
                    // the range setters above have already re-derived it from the analog value.
                    if (AnalogOutputConfiguration.ConstantOutput != AnalogConstValueType.AnalogValue)
                        ConstantOutputValueMeasurement = (float) MVConverter.ConvertMeasurement(oldMeasurand, newMeasurand,
                            ConstantOutputValueMeasurement);

                }
                catch
                {
                }
            }

            // Raised in every case so bindings refresh even when nothing was converted.
            RaisePropertyChanged(() => MeasurementRangeMin);
            RaisePropertyChanged(() => MeasurementRangeMax);
            RaisePropertyChanged(() => ConstantOutputValueMeasurement);
        }

        /// <summary>
        /// Linear map from [min1,max1] to [min2,max2]; for example, 0–100 onto 4–20 with value 25
        /// gives 4 + 25·16/100 = 8. A zero-width source range returns 0, not min2.
        /// </summary>
        private static float InterpolateConstantOutputValue(float min1, float max1, float min2, float max2, float value)
        {
            if (max1 == min1)
                return 0;

            return min2 + (float) Math.Round((value - min1) * (max2 - min2) / (max1 - min1), ConstantValuesRoundDigits);
        }

        /// <summary>
        /// The constant mode picks the source. In Measurement mode the measurement value drives
        /// both analog values. In AnalogValue mode the analog value drives the other two, or the
        /// combined value drives the other two when changeByCombinedOutput is true. In mode None
        /// nothing changes. Only the caches are updated, never the configuration.
        /// </summary>
        private void UpdateConstantOutputValues(bool changeByCombinedOutput = false)
        {
            if (AnalogOutputConfiguration.ConstantOutput == AnalogConstValueType.Measurement)
            {
                // interpolate constOutputValueAnalog
                constOutputValueAnalog = InterpolateConstantOutputValue(MeasurementRangeMin, MeasurementRangeMax,
                    AnalogOutMin, AnalogOutMax, constOutputValueMeasurement);

                RaisePropertyChanged(() => ConstantOutputValueAnalog);

                // interpolate constOutputValueAnalogCombined
                if (AnalogOutputConfiguration.CombinedAnalogOutput != null)
                {
                    // Only the branch here checks for a combined output; the AnalogValue path
                    // below maps onto a combined range of 0–0 when there is none, which gives 0
                    // for a non-empty measurement range.
                    constOutputValueAnalogCombined = InterpolateConstantOutputValue(MeasurementRangeMin, MeasurementRangeMax,
                        AnalogOutMinCombined, AnalogOutMaxCombined, constOutputValueMeasurement);

                    RaisePropertyChanged(() => ConstantOutputValueAnalogCombined);
                }
            }
            else if (AnalogOutputConfiguration.ConstantOutput == AnalogConstValueType.AnalogValue)
            {
                // Reached with true only from the combined setters, which run only when a combined
                // output exists.
                if (changeByCombinedOutput == true)
                {
                    // interpolate constOutputValueMeasurement by constOutputValueAnalogCombined
                    constOutputValueMeasurement = InterpolateConstantOutputValue(AnalogOutMinCombined, AnalogOutMaxCombined,
                        MeasurementRangeMin, MeasurementRangeMax, constOutputValueAnalogCombined);

                    // interpolate constOutputValueAnalog by constOutputValueMeasurement
                    constOutputValueAnalog = InterpolateConstantOutputValue(MeasurementRangeMin, MeasurementRangeMax,
                        AnalogOutMin, AnalogOutMax, constOutputValueMeasurement);

                    RaisePropertyChanged(() => ConstantOutputValueMeasurement);
                    RaisePropertyChanged(() => ConstantOutputValueAnalog);
                    return;
                }

                // interpolate constOutputValueMeasurement by constOutputValueAnalog
                constOutputValueMeasurement = InterpolateConstantOutputValue(AnalogOutMin, AnalogOutMax,
                    MeasurementRangeMin, MeasurementRangeMax, constOutputValueAnalog);

                // interpolate constOutputValueAnalogCombined by constOutputValueMeasurement
                constOutputValueAnalogCombined = InterpolateConstantOutputValue(MeasurementRangeMin, MeasurementRangeMax,
                    AnalogOutMinCombined, AnalogOutMaxCombined, constOutputValueMeasurement);

                RaisePropertyChanged(() => ConstantOutputValueMeasurement);
                RaisePropertyChanged(() => ConstantOutputValueAnalogCombined);
            }
        }
    }
}
