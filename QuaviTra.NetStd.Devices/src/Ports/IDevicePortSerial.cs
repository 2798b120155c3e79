namespace QuaviTra.NetStd.Devices.Ports
{
    using System.Collections.Generic;

    using QuaviTra.NetStd.Communication;
    using QuaviTra.NetStd.Communication.Protocol;

    /// <summary>
    /// Represents a port providing RS485 communication features.
    /// </summary>
    /// <seealso cref="IDevicePort" />
    public interface IDevicePortSerial : IDevicePort
    {
        /// <summary>
        /// Gets or sets the bus address to scan. If <c>null</c>, the full range of NMP addresses will be scanned - which can be a rather long process.
        /// </summary>
        /// <value>
        /// The bus address to scan.
        /// </value>
        /// <remarks>Setting this value to 0 means the full range of NMP addresses will be scanned - which can be a rather long process.</remarks>
        ushort? BusAddressToScan { get; set; }

        /// <summary>
        /// Gets or sets the settings to scan the RS485 bus. If <c>null</c>, all possible settings will be scanned - which can be a rather long process.
        /// </summary>
        /// <value>
        /// The settings to scan the bus.
        /// </value>
        IEnumerable<ComPortSettings>? SettingsToScan { get; set; }
    }
}
