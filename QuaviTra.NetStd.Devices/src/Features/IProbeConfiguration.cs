namespace QuaviTra.NetStd.Devices.Features
{
    using System.Collections.Generic;
    using QuaviTra.NetStd.Devices.Common;
    using QuaviTra.NetStd.Devices.Features.Outputs;
    using QuaviTra.NetStd.Devices.Ports;

    /// <summary>
    /// Represents the configuration properties of a physical device.
    /// </summary>
    public interface IProbeConfiguration : IReadOnlyConfiguration
    {
        /// <summary>
        /// Gets or sets the bus address.
        /// </summary>
        /// <value>
        /// The bus address.
        /// </value>
        byte BusAddr { get; set; }

        /// <summary>
        /// Gets the complete list of data points available on this probe.
        /// </summary>
        /// <value>
        /// The complete list of data points
        /// </value>
        IReadOnlyCollection<IDataPointConfiguration> DataPointList { get; }

        /// <summary>
        /// Gets or sets the firmware revision.
        /// </summary>
        /// <value>
        /// The firmware revision.
        /// </value>
        string FirmwareRev { get; set; }

        /// <summary>
        /// Gets the model number which also represents the Test1 property of the probe.
        /// </summary>
        /// <value>
        /// The model number.
        /// </value>
        string ModelText { get; }

        /// <summary>
        /// Gets the name of the connected device.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Gets or sets the number of retries which will be used for communication only for this particular probe instead of the overall setting.
        /// </summary>
        /// <value>
        /// The number of retries for communication instead of the overall setting.
        /// </value>
        int? NrOfRetriesOverride { get; set; }

        /// <summary>
        /// Gets or sets the serial number.
        /// </summary>
        /// <value>
        /// The serial number.
        /// </value>
        string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the timeout in milliseconds which is used for communication only for this particular probe instead of the overall setting.
        /// </summary>
        /// <value>
        /// The timeout in milliseconds used for communication instead of the overall setting.
        /// </value>
        int? TimeoutMsOverride { get; set; }

        /// <summary>
        /// Appends a new data point to the data point list.
        /// </summary>
        IDataPointConfiguration AppendDataPoint();

        /// <summary>
        /// Removes a data point from the data point list.
        /// </summary>
        /// <param name="dataPoint">The data point which will be removed.</param>
        void RemoveDataPoint(IDataPointConfiguration dataPoint);
    }
}
