/*
 * Wraps one measurement interval of a device for editing, with range validation against its
 * ValueLimit. The wrapped interval is shared with the caller: Value reads from it and writes into
 * it, so the parent that collected these objects can send the edited intervals to the device. The
 * private value field exists only to track changes through TrackSetProperty.
 */
using QuaviTra.DeviceConfigurator.WpfClient.Validation;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Util;
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public class MeasurementIntervalViewModel : DirtyHandlingNotifyPropertyChanged<MeasurementIntervalViewModel>
    {
        #region Fields

        /// <summary>
        /// This snapshot is what change tracking compares against. The getter of Value reads the
        /// interval, not this field.
        /// </summary>
        private double value = 0d;

        #endregion Fields


        #region Con[de]structors

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasurementIntervalViewModel"/> class.
        /// </summary>
        /// <param name="measurementInterval">Measurement interval</param>
        public MeasurementIntervalViewModel(IMeasurementInterval measurementInterval)
        {
            Interval = measurementInterval;

            value = measurementInterval.Value;
        }

        #endregion Con[de]structors


        #region Properties

        public string Label => Interval.Label;

        public IMeasurementInterval Interval
        {
            get;
        }

        public string Unit => Interval.Unit;

        public double ValueLowerBound => Interval.ValueLimit.Lower;

        public double ValueUpperBound => Interval.ValueLimit.Upper;

        [DynamicRangeValidation(nameof(ValueLowerBound), nameof(ValueUpperBound),
            ErrorMessageResourceType = typeof(Strings),
            ErrorMessageResourceName = nameof(Strings.Common_Value_Validation))]
        public double Value
        {
            get
            {
                return Interval.Value;
            }
            set
            {
                // An unchanged value leaves the interval untouched and the object not dirty.
                if (TrackSetProperty(ref this.value, value))
                {
                    Interval.Value = value;
                }
            }
        }

        #endregion Properties

        public override string ToString()
        {
            // For example, Label "Interval", Value 2.5 and Unit "s" give "Interval: 2.5 s".
            return $"{Label}: {Value} {Unit}";
        }
    }
}
