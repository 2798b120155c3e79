using System;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Live
{
    /// <summary>
    /// Describes a value with an timestamp.
    /// </summary>
    /// <typeparam name="T">The value type.</typeparam>
    public class ChartData<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChartData{T}" /> class.
        /// </summary>
        /// <param name="value">The value.</param>
        public ChartData(T value)
        {
            Value = value;
            // Local time of creation, not UTC, so adjacent samples can be out of order around a
            // daylight saving change.
            TimeStamp = DateTime.Now;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChartData{T}" /> class with a given time stamp.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="timeStamp">The time stamp.</param>
        public ChartData(T value, DateTime timeStamp)
        {
            Value = value;
            TimeStamp = timeStamp;
        }

        /// <summary>
        /// Gets or sets the time stamp.
        /// </summary>
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public T Value { get; set; }
    }
}
