namespace QuaviTra.NetStd.Devices.Ports
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Provides features from a device port.
    /// </summary>
    public interface IDevicePort
    {
        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        /// <remarks>This name is used to identify the port.</remarks>
        string Name { get; }

        /// <summary>
        /// Gets additional information about this port.
        /// </summary>
        /// <value>
        /// The additional information.
        /// </value>
        string? AdditionalInfo { get; }

        /// <summary>
        /// Gets or sets the pin to be used when connecting to a device. Only supported by ePort provider.
        /// </summary>
        /// <value>
        /// The pin to be used when connecting to a device.
        /// </value>
        string? DevicePin { get; set; }

        /// <summary>
        /// Starts the scan of this port for devices.
        /// </summary>
        /// <returns>The devices discovered.</returns>
        Task<IReadOnlyCollection<IEEDevice>> StartScanAsync();
    }
}
