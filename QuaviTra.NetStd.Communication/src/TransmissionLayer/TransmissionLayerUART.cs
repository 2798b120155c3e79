/*
 * Wraps one named serial port as a transmission layer: EnsureConnection opens the port through
 * ComPortFactory with the stored settings, and reads and writes then go straight to its base
 * stream. Disconnect drops the port reference and closes the port by name, so reads, writes and
 * byte counts throw NullReferenceException until EnsureConnection runs again. Baud rate changes
 * take two steps: the new parameters are first sent to the device through the protocol over the
 * still-open port, and only on success does UpdatePortSettings close and reopen the port with
 * them.
 */
using QuaviTra.NetStd.Communication.Logging;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using Microsoft.Extensions.Logging;
using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Communication.TransmissionLayer
{
    /// <summary>
    /// Implementation of a UART communication layer.
    /// </summary>
    /// <seealso cref="QuaviTra.NetStd.Communication.TransmissionLayer.ITransmissionLayerUART" />
    internal class TransmissionLayerUART : ITransmissionLayerUART
    {
        /// <summary>
        /// Unique logger object for this interface
        /// </summary>
        private static readonly ILogger Logger = LogManager.GetLogger(nameof(TransmissionLayerUART));

        /// <summary>
        /// Serial port device.
        /// </summary>
        private SerialPort? _serPort;

        /// <summary>
        /// Port settings.
        /// </summary>
        private ComPortSettings _portSettings = new ComPortSettings();

        /// <summary>
        /// Initializes a new instance of the <see cref="TransmissionLayerUART" /> class.
        /// </summary>
        /// <param name="busAddr">Bus address of the USB HLK.</param>
        /// <param name="port">Port device name (e.g. COM1, /dev/ttyUSB0, ...).</param>
        /// <param name="portSettings">Port settings for the UART port device.</param>
        /// <param name="uniAdapter">Specifies whether the device is an unidirectional adapter (i.e. connected to TxD pin of the device).</param>
        public TransmissionLayerUART(ushort busAddr, string port, ComPortSettings portSettings, bool uniAdapter)
        {
            BusAddr = busAddr;
            InterfaceId = port;
            IsUniAdapter = uniAdapter;
            // The semaphore is fetched from ComPortFactory by port name instead of being created
            // per instance.
            CommunicationLock = ComPortFactory.GetLock(port);
            // Settings are copied into the object made by the field initializer; the caller's
            // instance itself is not stored.
            _portSettings.CopyFrom(portSettings);
        } // constructor

        /// <inheritdoc cref="ITransmissionLayerUART.BusAddr"/>
        public ushort BusAddr { get; protected set; }

        /// <inheritdoc cref="ITransmissionLayerUART.BytesToRead"/>
        public int BytesToRead => _serPort?.BytesToRead ?? throw new NullReferenceException(nameof(_serPort));

        /// <inheritdoc cref="ITransmissionLayerUART.BytesToWrite"/>
        public int BytesToWrite => _serPort?.BytesToWrite ?? throw new NullReferenceException(nameof(_serPort));

        /// <inheritdoc cref="ITransmissionLayer.CommunicationLock"/>
        public SemaphoreSlim CommunicationLock { get; }

        /// <inheritdoc cref="ITransmissionLayer.Connected"/>
        public bool Connected { get; private set; }

        /// <inheritdoc cref="ITransmissionLayerUART.InterfaceId"/>
        public string InterfaceId { get; private set; }

        /// <inheritdoc cref="ITransmissionLayer.IsUniAdapter"/>
        public bool IsUniAdapter { get; private set; }

        /// <inheritdoc cref="ITransmissionLayerUART.PortSettings"/>
        public ComPortSettings PortSettings => _portSettings;

        /// <inheritdoc cref="ITransmissionLayer.IsOmniportTunnel"/>
        public virtual bool IsOmniportTunnel => false;

        /// <inheritdoc cref="ITransmissionLayer.Disconnect"/>
        public void Disconnect()
        {
            _serPort = null;
            ComPortFactory.ClosePort(InterfaceId);
            Connected = false;
        }

        /// <inheritdoc cref="ITransmissionLayer.EnsureConnection"/>
        public void EnsureConnection()
        {
            // Connected is reset before opening, so if OpenPort throws the layer reports
            // disconnected instead of a stale true. The port is reopened on every call, whether or
            // not it is already connected.
            Connected = false;
            _serPort = ComPortFactory.OpenPort(InterfaceId, _portSettings);
            Connected = true;
        }

        /// <inheritdoc cref="object.Equals(object?)"/>
        public override bool Equals(object obj)
        {
            // Port settings are not compared, so two layers on the same port at different baud
            // rates are equal; GetHashCode uses the same three fields.
            return
                obj is TransmissionLayerUART transmissionLayerUART &&
                BusAddr == transmissionLayerUART.BusAddr &&
                InterfaceId == transmissionLayerUART.InterfaceId &&
                IsUniAdapter == transmissionLayerUART.IsUniAdapter;
        }

        /// <inheritdoc cref="object.GetHashCode()"/>
        public override int GetHashCode() => HashCode.Combine(BusAddr, InterfaceId, IsUniAdapter);

        /// <inheritdoc cref="ITransmissionLayer.ReadBytesAsync(byte[], int, int)"/>
        public virtual async Task<int> ReadBytesAsync(byte[] buffer, int offset, int count)
        {
            if (_serPort is null) { throw new NullReferenceException(nameof(_serPort)); }
            // Returns how many bytes the stream delivered, which can be fewer than count.
            return await _serPort.BaseStream.ReadAsync(buffer.AsMemory(offset, count));
        }

        /// <inheritdoc cref="ITransmissionLayer.SleepAsync(int)"/>
        public async Task SleepAsync(int milliSeconds)
        {
            await Task.Delay(milliSeconds);
        }

        /// <inheritdoc cref="ITransmissionLayer.WriteBytesAsync(byte[], int, int)"/>
        public virtual async Task WriteBytesAsync(byte[] buffer, int offset, int count)
        {
            if (_serPort is null) { throw new NullReferenceException(nameof(_serPort)); }
            await _serPort.BaseStream.WriteAsync(buffer.AsMemory(offset, count));
        }

        /// <inheritdoc cref="ITransmissionLayerUART.TryRaiseBaudRateAsync(IEE31Protocol, int?)"/>
        public async Task<(int oldBaud, int newBaud)> TryRaiseBaudRateAsync(IEE31Protocol protocol, int? forceBaud = null)
        {
            // get current port settings
            int curBaud = _portSettings.Baudrate;
            // Defaults to the current rate so the result shows no change when no candidate is
            // accepted.
            int newBaud = curBaud;

            // try to raise baud rate
            var tryBauds = forceBaud is not null ? new[] { (int)forceBaud } : new[] { 57600, 38400, 19200, 9600 }.Where(x => x > _portSettings.Baudrate).OrderDescending().ToArray();
            // With forceBaud only that value is tried, even if it is not higher than the current
            // rate; otherwise only the listed rates above the current one, highest first. At 9600
            // the order is 57600, 38400, 19200; at 57600 the list is empty and (57600, 57600) is
            // returned without sending anything. Attempts work on a clone, so a refused rate
            // leaves _portSettings untouched.
            ComPortSettings trySettings = (ComPortSettings)_portSettings.Clone();
            foreach (int tryBaud in tryBauds)
            {
                // try with new baud rate
                trySettings.Baudrate = tryBaud;
                // The request goes out at the old rate; the port is switched only once the device
                // reports success, and the first accepted rate ends the loop.
                var result = await protocol.SetCommunicationParamsAsync(ComParamBitsFactory.GetBaudrateBits(trySettings), ComParamBitsFactory.GetDataBits(trySettings), ComParamBitsFactory.GetParityBits(trySettings), ComParamBitsFactory.GetStopBits(trySettings), 254, ComParamMode.ApplyUntilRestart);
                if (result.Code == EECmdResultCode.Success)
                {
                    // switch port to next (new) baud rate
                    UpdatePortSettings(trySettings);

                    newBaud = tryBaud;
                    if (Logger.IsEnabled(LogLevel.Debug))
                    {
                        Logger.LogDebug("Raised UART settings to {trySettings}", trySettings.ToString());
                    }
                    break;
                }
                else if (Logger.IsEnabled(LogLevel.Debug))
                {
                    Logger.LogDebug("Failed raising UART settings to {trySettings}", trySettings.ToString());
                }
            }

            return (curBaud, newBaud);
        }

        /// <inheritdoc cref="ITransmissionLayerUART.RestoreBaudRateAsync(IEE31Protocol, int)"/>
        public async Task<bool> RestoreBaudRateAsync(IEE31Protocol protocol, int restoreBaud)
        {
            // try to restore baud rate
            if (restoreBaud != PortSettings.Baudrate)
            {
                // A rate equal to the current one sends nothing and ends in false, the same result
                // as a refused restore.
                ComPortSettings restoreSettings = (ComPortSettings)_portSettings.Clone();
                restoreSettings.Baudrate = restoreBaud;
                // Only the baud rate differs from the current settings, and the request goes out
                // at the current rate before the port is reopened.
                var result = await protocol.SetCommunicationParamsAsync(
                    ComParamBitsFactory.GetBaudrateBits(restoreSettings),
                    ComParamBitsFactory.GetDataBits(restoreSettings),
                    ComParamBitsFactory.GetParityBits(restoreSettings),
                    ComParamBitsFactory.GetStopBits(restoreSettings),
                    254, ComParamMode.ApplyUntilRestart);
                if (result.Code == EECmdResultCode.Success)
                {
                    // switch port to old baud rate
                    UpdatePortSettings(restoreSettings);

                    if (Logger.IsEnabled(LogLevel.Debug))
                    {
                        Logger.LogDebug("Set UART settings back to {restoreSettings}", restoreSettings.ToString());
                    }
                    return true;
                }
                else if (Logger.IsEnabled(LogLevel.Debug))
                {
                    Logger.LogDebug("Failed setting UART settings back to {restoreSettings}", restoreSettings.ToString());
                }
            }

            // restore failed
            return false;
        }

        /// <inheritdoc cref="ITransmissionLayerUART.UpdatePortSettings(ComPortSettings)"/>
        public void UpdatePortSettings(ComPortSettings portSettings)
        {
            // Nothing happens when the comparison finds no difference; otherwise the port is
            // closed at the old settings before reopening with the new ones. The passed object is
            // stored by reference, unlike in the constructor, so later changes to it show up in
            // PortSettings.
            if (portSettings != _portSettings)
            {
                Disconnect();
                _portSettings = portSettings;
                EnsureConnection();
            }
        }
    } // class
} // namespace
