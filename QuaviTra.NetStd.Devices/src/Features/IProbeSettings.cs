namespace QuaviTra.NetStd.Devices.Features
{
    using QuaviTra.NetStd.Devices.Common;
    using Newtonsoft.Json;

    /// <summary>
    /// Represents the base settings of a probe device.
    /// </summary>
    public interface IProbeSettings
    {
        /// <summary>
        /// Gets the maximum number of physical devices which can be connected.
        /// </summary>
        [JsonIgnore]
        int MaxNrOfProbes { get; }

        /// <summary>
        /// Gets the maximum number of <see cref="IDataPointConfiguration"/> any <see cref="IDevice"/> connected can manage.
        /// </summary>
        [JsonIgnore]
        int MaxNrOfDataPoints { get; }

        /// <summary>
        /// Gets or sets the number of retries for communication.
        /// </summary>
        /// <value>
        /// The number of retries for communication.
        /// </value>
        int NrOfRetries { get; set; }

        /// <summary>
        /// Gets the limit for retries.
        /// </summary>
        [JsonIgnore]
        Limit<int> NrOfRetriesLimit { get; }

        /// <summary>
        /// Gets or sets the RS485 settings.
        /// </summary>
        /// <value>
        /// The RS485 settings.
        /// </value>
        ICommunicationSettings RS485Settings { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the discovery mode for devices connected is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if discovery mode for IEEDevices connected is on; otherwise, <c>false</c>.
        /// </value>
        bool SensorDiscoveryOn { get; set; }

        /// <summary>
        /// Gets or sets the communication timeout in ms.
        /// </summary>
        /// <value>
        /// The communication timeout in ms.
        /// </value>
        int TimeoutMs { get; set; }

        /// <summary>
        /// Gets the limit for the communication timeout.
        /// </summary>
        [JsonIgnore]
        Limit<int> TimeoutMsLimit { get; }
    }
}
