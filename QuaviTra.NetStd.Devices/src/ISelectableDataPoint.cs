using QuaviTra.Measurement;
using System.Collections.Generic;

namespace QuaviTra.NetStd.Devices
{
    /// <summary>
    /// Implemented by anything bound to one data point chosen from a fixed list.
    /// </summary>
    public interface ISelectableDataPoint
    {
        /// <summary>
        /// Gets a list with all data points available for selection.
        /// </summary>
        IReadOnlyCollection<IDataPointConfiguration> AvailableDataPoints { get; }

        /// <summary>
        /// Gets or sets the currently selected data point.
        /// </summary>
        IDataPointConfiguration SelectedDataPoint { get; set; }
    }
}
