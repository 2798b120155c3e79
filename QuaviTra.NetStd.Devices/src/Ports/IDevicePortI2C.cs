namespace QuaviTra.NetStd.Devices.Ports
{
    /// <summary>
    /// Represents a port providing I2C communication features.
    /// </summary>
    /// <seealso cref="IDevicePort" />
    public interface IDevicePortI2C : IDevicePort
    {
        /// <summary>
        /// Gets or sets the i2c device addresse range to scan.
        /// </summary>
        /// <value>
        /// The bus address to scan.
        /// </value>
        /// <remarks>Setting this value to 0 means the full range of NMP addresses will be scanned - which can be a rather long process.</remarks>
        (byte Upper, byte Lower) AddressRangeToScan { get; set; }

        /// <summary>
        /// Gets the io warrior name.
        /// </summary>
        string IOWarriorName { get; }

        /// <summary>
        /// Gets the io warrior serial.
        /// </summary>
        string IOWarriorSerial { get; }

        /// <summary>
        /// Gets or sets the interface number of IOWarrior class device.
        /// </summary>
        int InterfaceIndex { get; set; }
    }
}
