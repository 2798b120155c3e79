using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices;

namespace QuaviTra.NetStd.Devices
{
    /// <summary>
    /// Implements IMeasurementValue interface.
    /// </summary>
    /// <seealso cref="IMeasurementValue" />
    internal class MeasurementValue : IMeasurementValue, INotifyPropertyChanged
    {
        #region private members

        private int precisionFactor;
        /// <summary>
        /// 10 means each new reading moves the average by a tenth of its difference.
        /// </summary>
        private readonly double avgFilterCoefficient = 10d;
        private int viewPrecision = 1;
        /// <summary>
        /// NaN marks "no reading yet". The getters pass it through unrounded.
        /// </summary>
        private double min = double.NaN;
        private double max = double.NaN;
        private double avg = double.NaN;
        private double curr = double.NaN;

        #endregion private members

        #region internal constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasurementValue"/> class.
        /// </summary>
        /// <param name="dataPoint">The data point.</param>
        /// <exception cref="ArgumentNullException"></exception>
        internal MeasurementValue(IDataPointConfiguration dataPoint)
        {
            DataPoint = dataPoint ?? throw new ArgumentNullException(nameof(dataPoint));
            Unit = dataPoint.Measurand;

            // These measurands are shown as whole numbers. All others are shown with two decimals.
            switch (dataPoint.Measurand)
            {
                case MVCode.RH:
                case MVCode.DPT:
                case MVCode.TEMP:
                case MVCode.FROST_TEMP:
                case MVCode.CO2:
                    ViewPrecision = 0;
                    break;
                default:
                    ViewPrecision = 2;
                    break;
            }

            // Factor is 10^ViewPrecision, e.g. 0 gives 1 and 2 gives 100. No listener can be
            // attached yet, so the ViewPrecision setter above queues no events.
            precisionFactor = (int)Math.Pow(10, ViewPrecision);
        }

        #endregion internal constructors

        #region public proberties

        /// <summary>
        /// Gets or sets the average value of the measurement value since the start of the device.
        /// </summary>
        /// <value>
        /// The average.
        /// </value>
        public double AvgValue
        {
            get => ApplyViewPrecision(avg);
            set => SetValue(ref avg, value);
        }

        /// <summary>
        /// Gets or sets the current value of the measurement value.
        /// </summary>
        /// <value>
        /// The current.
        /// </value>
        public double CurrentValue
        {
            get => ApplyViewPrecision(curr);
            set
            {
                // Adapt avg./max/min-value
                if (SetValue(ref curr, value) && !double.IsNaN(curr))
                {
                    // Exponential moving average. Each reading weighs 1/avgFilterCoefficient. With
                    // coefficient 10, avg 20 and a new reading of 30 give 0.9 * 20 + 0.1 * 30 =
                    // 21. The first non-NaN reading seeds the average directly.
                    AvgValue = double.IsNaN(avg)
                        ? curr
                        : ((avgFilterCoefficient - 1) / avgFilterCoefficient) * avg + (1 / avgFilterCoefficient) * curr;
                    MaxValue = double.IsNaN(max) ? curr : Math.Max(curr, max);
                    MinValue = double.IsNaN(min) ? curr : Math.Min(curr, min);
                }
            }
        }

        /// <summary>
        /// Gets the data point.
        /// </summary>
        /// <value>
        /// The data point.
        /// </value>
        public IDataPointConfiguration DataPoint { get; }

        /// <summary>
        /// Gets or sets the maximum value of the measurement value since the start of the device.
        /// </summary>
        /// <value>
        /// The max.
        /// </value>
        public double MaxValue
        {
            get => ApplyViewPrecision(max);
            set => SetValue(ref max, value);
        }

        /// <summary>
        /// Gets or sets the minimum value of the measurement value since the start of the device.
        /// </summary>
        /// <value>
        /// The minimum.
        /// </value>
        public double MinValue
        {
            get => ApplyViewPrecision(min);
            set => SetValue(ref min, value);
        }

        /// <summary> Gets the unit of the measurement value.</summary>
        /// <value>
        /// The unit.
        /// </value>
        public MVCode Unit { get; }

        /// <summary>
        /// Gets or sets the view precision.
        /// </summary>
        /// <value>
        /// The view precision.
        /// </value>
        public int ViewPrecision
        {
            get => viewPrecision;
            set
            {
                // Capped at 3, so precisionFactor is at most 1000.
                if (SetValue(ref viewPrecision, Math.Min(value, 3)))
                {
                    // Every rounded getter depends on precisionFactor, so the displayed values are
                    // announced again after it changes.
                    precisionFactor = (int)Math.Pow(10, viewPrecision);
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
        /// Gets the warning maximum.
        /// Warning maximum limit of this dataPoint/measurementValue.
        /// If value above this maximum exceed the range of the measurement value an warning occurs.
        /// </summary>
        /// <value>
        /// The warning maximum.
        /// </value>
        public double WarningMax => DataPoint.WarningMax;

        /// <summary>
        /// Gets the warning minimum.
        /// Warning minimum limit of this dataPoint/measurementValue.
        /// If value below this minimum exceed the range of the measurement value an warning occurs.
        /// </summary>
        /// <value>
        /// The warning minimum.
        /// </value>
        public double WarningMin => DataPoint.WarningMin;

        #endregion public proberties

        #region private methods

        /// <summary>
        /// Applies the view precision for the given value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private double ApplyViewPrecision(double value)
        {
            // Truncates toward zero rather than rounding. With precision 2 (factor 100), 12.347
            // gives 12.34 and -1.239 gives -1.23. NaN is returned as is, since casting NaN to long
            // gives no meaningful number.
            return double.IsNaN(value) ? value : (double)(long)(value * precisionFactor) / precisionFactor;
        }
        #endregion private methods

        #region INotifyPropertyChanged support

        /// <summary>
        /// Occurs when [property changed].
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sets the property value.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="field">The field.</param>
        /// <param name="value">The value.</param>
        /// <param name="propertyName">Name of the property.</param>
        private bool SetValue<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // For double, NaN.Equals(NaN) is true, so assigning NaN over NaN raises no event.
            if (!field.Equals(value))
            {
                field = value;
                FirePropertyChanged(propertyName);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fires the property changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void FirePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                // Notifications are queued on the thread pool, so they arrive asynchronously and
                // in no guaranteed order. A listener may read a newer value than the one
                // announced.
                ThreadPool.QueueUserWorkItem(state =>
                {
                    // Each subscriber whose target is an ISynchronizeInvoke that requires it is
                    // called on that target's thread.
                    var handler = PropertyChanged;
                    if (handler == null)
                    {
                        return;
                    }
                    foreach (PropertyChangedEventHandler single in handler.GetInvocationList())
                    {
                        var syncTarget = single.Target as System.ComponentModel.ISynchronizeInvoke;
                        if (syncTarget?.InvokeRequired == true)
                        {
                            syncTarget.Invoke(single, new object[] { this, new PropertyChangedEventArgs(propertyName) });
                        }
                        else
                        {
                            single.Invoke(this, new PropertyChangedEventArgs(propertyName));
                        }
                    }
                });
            }
        }

        #endregion INotifyPropertyChanged support
    }
}
