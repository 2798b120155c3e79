namespace QuaviTra.NetStd.Devices.Features
{
    using System.Collections.Generic;
    using QuaviTra.NetStd.Devices.Common;

    /// <summary>
    /// Provides data point selection features.
    /// </summary>
    public interface ISelectableDataPoint
    {
        /// <summary>
        /// Gets the data points available.
        /// </summary>
        /// <value>
        /// The data points available.
        /// </value>
        IReadOnlyCollection<IDataPointConfiguration> AvailableDataPoints { get; }

        /// <summary>
        /// Gets or sets the selected data point.
        /// </summary>
        /// <value>
        /// The selected data point.
        /// </value>
        /// <exception cref="InvalidSettingException">data point value not allowed.</exception>
        IDataPointConfiguration SelectedDataPoint { get; set; }
    }
}
