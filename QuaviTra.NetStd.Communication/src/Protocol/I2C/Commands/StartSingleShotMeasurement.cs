namespace QuaviTra.NetStd.Communication.Protocol.I2C.Commands
{
    /// <summary>
    /// Provides methods for starting a single shot measurement with clock stretching enabled or disabled.
    /// </summary>
    /// <remarks>This class allows users to initiate a single measurement operation on an I2C device, with
    /// clock stretching enabled or disabled. These methods are useful for controlling the timing behavior of I2C
    /// communication, especially when interacting with devices that support clock stretching.</remarks>
    public class StartSingleShotMeasurement
    {
        /// <summary>
        /// These two command words differ only in whether the device may hold the clock while it
        /// measures.
        /// </summary>
        private static readonly byte[] _cmdClockStretchingEnabled = new byte[] { 0x2C, 0x1B };
        private static readonly byte[] _cmdClockStretchingDisabled = new byte[] { 0x24, 0x1D };

        /// <summary>
        /// Starts a single-shot measurement operation on the specified I2C device with clock stretching enabled.
        /// </summary>
        /// <remarks>This method enables clock stretching for the duration of the measurement, allowing the
        /// device to control the timing of the I2C bus as needed. This can be useful for devices that require additional
        /// time to process measurement commands.</remarks>
        /// <param name="i2c">The I2C protocol interface used to communicate with the device. Cannot be null.</param>
        public static async System.Threading.Tasks.Task StartSingleShotClockStrechingEnabledAsync(II2CProtocol i2c)
        {
            // Returns once the command is written. Reading the result is a separate call.
            await i2c.WriteAsync(_cmdClockStretchingEnabled);
        }

        /// <summary>
        /// Initiates a single-shot measurement operation with clock stretching disabled using the specified I2C
        /// protocol.
        /// </summary>
        /// <remarks>This method sends a command to the I2C device to begin a single measurement without
        /// clock stretching. The operation is asynchronous and does not wait for the measurement to complete. Ensure the
        /// device supports the disabled clock stretching mode before using this method.</remarks>
        /// <param name="i2c">The I2C protocol interface used to communicate with the device. Cannot be null.</param>
        public static async System.Threading.Tasks.Task StartSingleShotClockStrechingDisabledAsync(II2CProtocol i2c)
        {
            // The measurement is not awaited. Reading too early without clock stretching can fail,
            // so the caller must wait before reading.
            await i2c.WriteAsync(_cmdClockStretchingDisabled);
        }
    }
}
