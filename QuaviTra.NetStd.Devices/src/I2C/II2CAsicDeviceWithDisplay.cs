namespace QuaviTra.NetStd.Devices.I2C
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using QuaviTra.Measurement;
    using QuaviTra.NetStd.Devices.Features;

    /// <summary>
    /// An I2C ASIC device that also has an LCD.
    /// </summary>
    internal interface II2CAsicDeviceWithDisplay : II2CAsicDevice, II2CDevice
    {
        I2cLCD LCD { get; set; }

        /// <summary>
        /// Gets the available nr of lines for rangebar of the device.
        /// </summary>
        /// <value>
        /// The available nr of lines for rangebar of the device.
        /// </value>
        int AvailableDisplayLines { get; }

        /// <summary>
        /// Reads the display settings together with their window lines, so they can be written back
        /// as one pair.
        /// </summary>
        Task<(IDisplaySettings Settings, IReadOnlyCollection<IDisplayWindowLine> Lines)> ReadDisplaySettingsAsync(IEnumerable<IDataPointConfiguration> dataPoints);

        Task WriteDisplaySettingsAsync(IDisplaySettings settings, IReadOnlyCollection<IDisplayWindowLine> lines);
    }
}
