using QuaviTra.NetStd.FastIOW;

namespace QuaviTra.NetStd.Communication.TransmissionLayer
{
    /// <summary>
    /// Implementation of an iow software adapter for the I²C communication layer.
    /// </summary>
    /// <seealso cref="QuaviTra.NetStd.Communication.TransmissionLayer.ITransmissionLayerI2C" />
    internal class TransmissionLayerIOWarrior : ITransmissionLayerI2C
    {
        /// <summary>
        /// The adapter has no open or close step of its own, so Close and SoftClose leave it
        /// untouched.
        /// </summary>
        private readonly II2c _i2cAdapter;

        /// <summary>
        /// Initializes a new instance of the <see cref="TransmissionLayerIOWarrior"/> class.
        /// </summary>
        /// <param name="ioWarriorI2c">The fast-IoWarrior implementation of <see cref="II2c"/></param>
        public TransmissionLayerIOWarrior(II2c ioWarriorI2c)
        {
            _i2cAdapter = ioWarriorI2c;
        }

        /// <summary>
        /// Closes the IOW interface.
        /// </summary>
        public void Close()
        {
            // nothing to close in I2C iow -> iowkit is closed on application termination
        }

        /// <summary>
        /// Soft close of the I²C interface.
        /// </summary>
        public void SoftClose()
        {
            // there is no open/close, so nothing to "soft close"
        }

        /// <summary>
        /// Set the clock divisor of a USB HLK.
        /// </summary>
        /// <param name="clockDivisor">New clock divisor for the I²C bus.</param>
        /// <returns>Always <c>false</c>, setting the clock divisor is not supported.</returns>
        public bool SetClockDivisor(int clockDivisor)
        {
            // Callers must treat false as "clock unchanged"; the bus keeps whatever speed the
            // adapter was set up with.
            return false;
        }

        /// <summary>
        /// Send a request for a transmission to the I²C device.
        /// </summary>
        /// <param name="address">I²C device address.</param>
        /// <param name="length">Number of bytes that the device will send.</param>
        /// <returns>Returns the received data.</returns>
        public byte[] ReadBytes(byte address, int length)
        {
            return _i2cAdapter.ReadBytes(address, length);
        }

        /// <summary>
        /// Send the byte array to the I²C device.
        /// </summary>
        /// <param name="address">I²C device address.</param>
        /// <param name="data">Data bytes to be send.</param>
        public void WriteBytes(byte address, byte[] data)
        {
            _i2cAdapter.WriteBytes(address, data);
        }

        /// <summary>
        /// Sends the command followed by a repeated start and sends a request for a transmission.
        /// </summary>
        /// <param name="address">I²C device address.</param>
        /// <param name="data">The command that will be executed after the repeated start.</param>
        /// <param name="length">Number of bytes that the device will send.</param>
        /// <returns>Returns the received data.</returns>
        public byte[] WriteReadBytes(byte address, byte[] data, int length, bool stopAfterSend)
        {
            // stopAfterSend is not passed on, so the adapter's own repeated-start behaviour always
            // applies whatever the caller asks for.
            return _i2cAdapter.WriteReadBytes(address, data, length);
        }
    } // class
} // namespace
