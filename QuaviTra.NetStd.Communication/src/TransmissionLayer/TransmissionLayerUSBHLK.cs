using QuaviTra.FTDI;
using QuaviTra.NetStd.Communication.Logging;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;

namespace QuaviTra.NetStd.Communication.TransmissionLayer
{
    /// <summary>
    /// Implementation of an USB HLK hardware adapter for the I²C communication layer.
    /// </summary>
    /// <seealso cref="QuaviTra.NetStd.Communication.TransmissionLayer.ITransmissionLayerI2C" />
    internal class TransmissionLayerUSBHLK : ITransmissionLayerI2C
    {
        /// <summary>
        /// Unique logger object for this interface
        /// </summary>
        private static readonly ILogger Logger = LogManager.GetLogger(nameof(TransmissionLayerUSBHLK));

        /// <summary>
        /// The I²C device adapter to be used
        /// </summary>
        private readonly USBHLKAdapter _i2cAdapter;

        /// <summary>
        /// Initializes a new instance of the <see cref="TransmissionLayerUSBHLK"/> class.
        /// </summary>
        /// <param name="adapter">The adapter.</param>
        public TransmissionLayerUSBHLK(USBHLKAdapter adapter)
        {
            _i2cAdapter = adapter;
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Close()
        {
            _i2cAdapter.Close();
        }

        /// <summary>
        /// Soft close of the I²C interface.
        /// </summary>
        public void SoftClose()
        {
            _i2cAdapter.SoftClose();
        }

        /// <summary>
        /// Sets the clock divisor of the USB HLK adapter.
        /// </summary>
        /// <param name="clockDivisor">New clock divisor for the I²C bus.</param>
        /// <returns>
        /// 	<c>true</c> if command was successful, otherwise <c>false</c>
        /// </returns>
        /// <exception cref="System.ArgumentOutOfRangeException">clockDivisor</exception>
        public bool SetClockDivisor(int clockDivisor)
        {
            // The adapter takes a 16-bit divisor; zero is rejected along with values that do not
            // fit.
            if (clockDivisor < 1 || clockDivisor > 65535)
            {
                throw new ArgumentOutOfRangeException(nameof(clockDivisor), "Expected clock divisor between 1 and 65535");
            }

            var response = _i2cAdapter.EnableI2C(Convert.ToUInt32(clockDivisor));
            return response.IsOk;
        }

        /// <summary>
        /// Send a request for a transmission to the I²C device.
        /// </summary>
        /// <param name="address">I²C device address.</param>
        /// <param name="length">Number of bytes that the device will send.</param>
        /// <returns>Returns the received data.</returns>
        public byte[] ReadBytes(byte address, int length)
        {
            var response = _i2cAdapter.Receive(address, length, out var receiveData);
            if (Logger.IsEnabled(LogLevel.Debug))
            {
                // Logged before the result is checked, so failed receives are shown too.
                Logger.LogDebug("Received {data} from {address}", receiveData.Select(x => $"{x:X2}"), $"{address:X2}");
            }
            if (response.IsOk)
            {
                return receiveData;
            }
            else
            {
                Logger.LogError("Failed to receive {length} bytes from I²C device address {address}: {result}", length, $"{address:X2}", response);
                // On failure an empty array is returned instead of an exception; callers must
                // check the length.
                return Array.Empty<byte>();
            }
        }

        /// <summary>
        /// Send the byte array to the I²C device.
        /// </summary>
        /// <param name="address">I²C device address.</param>
        /// <param name="data">Data bytes to be send.</param>
        public void WriteBytes(byte address, byte[] data)
        {
            var response = _i2cAdapter.Send(address, data, true);
            if (Logger.IsEnabled(LogLevel.Debug))
            {
                Logger.LogDebug("Sent {data} to {address}", data.Select(x => $"{x:X2}"), address);
            }
            if (!response.IsOk)
            {
                // A failed send is only logged; the caller gets no signal.
                Logger.LogError("Failed to send {length} ({data}) bytes to I²C device address {address}: {result}", data.Length, string.Join(" ", data.Select(x => $"{x:X2}")), $"{address:X2}", response);
            }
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
            var response = _i2cAdapter.SendReceive(address, data, length, out var receiveData, stopAfterSend);
            if (Logger.IsEnabled(LogLevel.Debug))
            {
                Logger.LogDebug("Sent {data} to {address} and received {received}", data.Select(x => $"{x:X2}"), $"{address:X2}", receiveData.Select(x => $"{x:X2}"));
            }
            if (response.IsOk)
            {
                return receiveData;
            }
            else
            {
                Logger.LogError("Failed to send {send} ({data}) bytes and receive {receive} bytes from I²C device address {address}: {result}", data.Length, string.Join(" ", data.Select(x => $"{x:X2}")), length, $"{address:X2}", response);
                // As in ReadBytes, failure yields an empty array rather than an exception.
                return Array.Empty<byte>();
            }
        }
    } // class
} // namespace
