namespace QuaviTra.NetStd.Devices.Ports
{
    using QuaviTra.NetStd.Communication.TransmissionLayer;

    /// <summary>
    /// Represents a port providing worst case communication emulation.
    /// </summary>
    /// <seealso cref="IDevicePort" />
    public interface IDevicePortEmulation : IDevicePort
    {
        /// <summary>
        /// Gets or sets the bus address to scan. If <c>null</c>, the full range will be scanned - which can be a rather long process.
        /// </summary>
        /// <value>
        /// The bus address to scan.
        /// </value>
        /// <remarks>For communication protocols with a guaranteed minimum bus address, setting this value explicitly speeds up the scanning process.</remarks>
        ushort? BusAddressToScan { get; set; }

        /// <summary>
        /// Gets the communication settings.
        /// </summary>
        /// <value>
        /// The communication settings.
        /// </value>
        EmulationSettings Settings { get; }
    }
}
