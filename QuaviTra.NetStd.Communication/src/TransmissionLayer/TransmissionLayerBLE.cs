using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using QuaviTra.NetStd.Communication.Logging;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using Microsoft.Extensions.Logging;
using Plugin.BluetoothLE;

namespace QuaviTra.NetStd.Communication.TransmissionLayer
{
    /// <summary>
    ///     BluetoothLE transmission layer.
    /// </summary>
    internal class TransmissionLayerBLE : ITransmissionLayer
    {
        #region fields

        private static readonly ILogger Logger = LogManager.GetLogger("TransmissionLayerBLE");
        private readonly IDevice _bleDevice;

        private readonly int _maxAutoRetries;

        /// <summary>
        /// Filled by the notification subscription and drained by ReadBytesAsync; the concurrent
        /// queue lets the notification callback and readers run on different threads.
        /// </summary>
        private ConcurrentQueue<byte> _queueRx = new ConcurrentQueue<byte>();

        #endregion

        #region ctor

        /// <summary>
        ///     ctor
        /// </summary>
        /// <param name="bleDevice">BluetoothLE device.</param>
        public TransmissionLayerBLE(IDevice bleDevice)
        {
            _bleDevice = bleDevice;
        }

        #endregion

        #region properties

        /// <summary>
        ///     Indicate number of bytes which could be read from device.
        /// </summary>
        public int BytesToRead => _queueRx.Count;

        /// <summary>
        ///     Indicate number of bytes which could be written to device.
        /// </summary>
        public int BytesToWrite => 0;

        /// <summary>
        ///     Indicates whether the transmission is connected.
        /// </summary>
        public bool Connected { get; private set; }

        /// <summary>
        ///     Communication lock objects.
        /// </summary>
        public SemaphoreSlim CommunicationLock { get; } = new(1, 1);

        /// <summary>
        ///     Indicates whether the transmission is connected using omniport tunnel.
        /// </summary>
        public bool IsOmniportTunnel => false;

        /// <summary>
        ///     Unique interface ID
        /// </summary>
        public string InterfaceId => _bleDevice?.Uuid.ToString();

        /// <summary>
        /// Notifications on this characteristic carry data from the sensor into the receive queue.
        /// </summary>
        private static Guid RxCharacteristicUuid => new Guid("0000C302-0000-1000-8000-00805F9B34FB");

        private static Guid ServiceUuid => new Guid("0000A002-0000-1000-8000-00805F9B34FB");

        /// <summary>
        /// Outgoing bytes are written to this characteristic, which sits in the same service as the
        /// receive one.
        /// </summary>
        private static Guid TxCharacteristicUuid => new Guid("0000C301-0000-1000-8000-00805F9B34FB");

        #endregion

        #region methods

        /// <summary>
        ///     Disconnect from device.
        /// </summary>
        public void Disconnect()
        {
            if (_bleDevice != null && _bleDevice.IsConnected())
            {
                _bleDevice.CancelConnection();
            }

            Connected = false;
        }

        /// <summary>
        ///     Ensures connection to the device is established and operational.
        /// </summary>
        public async void EnsureConnection()
        {
            if (_bleDevice != null && !_bleDevice.IsConnected())
            {
                // Connect returns without waiting, so MTU negotiation and the polling loop below
                // run while the link is still coming up.
                _bleDevice.Connect(new ConnectionConfig { AutoConnect = true, AndroidConnectionPriority = ConnectionPriority.Low });

                // Packets are assumed to fit in 256 bytes; a smaller negotiated MTU is only
                // logged, and setup carries on.
                int newMtu = await _bleDevice.RequestMtu(256);
                if (newMtu < 256)
                {
                    Logger.LogWarning("Unable to set MTU size to 256. Communication might not work correctly.");
                }
                else
                {
                    Logger.LogInformation($"Set MTU size to {newMtu}");
                }

                // Polls up to 100 times at 100 ms, so it gives the link about 10 seconds before
                // setup is abandoned with Connected left unchanged.
                for (int i = 0; i < 100 && !_bleDevice.IsConnected(); i++)
                {
                    await Task.Delay(100);
                }

                if (!_bleDevice.IsConnected())
                {
                    return;
                }

                await _bleDevice.DiscoverServices();
                // Only the first characteristic with the receive UUID is used; if it is missing or
                // cannot notify, setup stops and Connected stays unset.
                IGattCharacteristic characteristic = await _bleDevice.GetCharacteristicsForService(ServiceUuid).FirstOrDefaultAsync(x => x.Uuid == RxCharacteristicUuid);
                if (characteristic == null || !characteristic.CanNotifyOrIndicate())
                {
                    return;
                }

                // Notifications must be enabled before subscribing, or no data would reach the
                // receive queue.
                await characteristic.EnableNotifications(true);
                characteristic.WhenNotificationReceived().Subscribe(result =>
                {
                    foreach (byte oneByte in result.Data)
                    {
                        _queueRx.Enqueue(oneByte);
                    }
                });

                // Connected is set only after the receive path is wired, because the discovery
                // command below depends on incoming bytes.
                Connected = _bleDevice.IsConnected();
                if (!Connected)
                {
                    Logger.LogWarning("Could not connect to device");
                    return;
                }

                IEE31Protocol protocol = EECommProtocolFactory.GetEE31Protocol(this);
                // Sends a discovery command through this same layer, so WriteBytesAsync and
                // ReadBytesAsync must already work at this point; a failure is only logged.
                IEECommandResult result = await protocol.DiscoveryAsync(new DiscoveryCmdParams(DiscoveryCmdParams.BuildNewDiscoveryId(1), 0, 20, 500, BusProtocolType.OnlyReportDoNotSwitch));
                if (result.Code != EECmdResultCode.Success)
                {
                    Logger.LogError("Failed to send DIAS command ({code})", result.Code.ToString());
                }

                characteristic = null;
            }

            // Runs on every call, even when already connected, so any unread bytes, including the
            // discovery reply, are dropped.
            while (!_queueRx.IsEmpty)
            {
                _queueRx.TryDequeue(out _);
            }
        }

        /// <summary>
        ///     Indicate whether the transmission is equal to another instance.
        /// </summary>
        /// <param name="obj">Another instance.</param>
        /// <returns>True in case they are the same.</returns>
        public override bool Equals(object obj)
        {
            // Equality depends only on the device UUID; two layers wrapping the same device
            // compare equal.
            return obj is TransmissionLayerBLE other && InterfaceId == other.InterfaceId;
        }

        /// <summary>
        ///     Get hash code of the entity.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            int hashCode = -2091180254;
            // Also hashes the device object, so layers that are equal by UUID but wrap different
            // IDevice instances can get different hashes.
            hashCode = hashCode * -1521134295 + EqualityComparer<IDevice>.Default.GetHashCode(_bleDevice);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(InterfaceId);
            return hashCode;
        }

        /// <summary>
        ///     Read bytes from device.
        /// </summary>
        /// <param name="buffer">Read bytes.</param>
        /// <param name="offset">Buffer offset position to start writing data to.</param>
        /// <param name="count">Number of bytes to read.</param>
        /// <returns>The awaitable task.</returns>
        public Task<int> ReadBytesAsync(byte[] buffer, int offset, int count)
        {
            int countRead = offset;
            // Takes at most the bytes already queued and never waits for more, so the result can
            // be 0 when nothing has arrived.
            int bytesToRead = Math.Min(count, _queueRx.Count);
            while (bytesToRead > 0)
            {
                if (_queueRx.TryDequeue(out byte currentByte))
                {
                    // Writing starts at offset, and the return value is the count of bytes copied,
                    // not an end position.
                    buffer[countRead++] = currentByte;
                    bytesToRead--;
                }
            }

            return Task.FromResult(countRead - offset);
        }

        public async Task SleepAsync(int milliSeconds)
        {
            await Task.Delay(milliSeconds);
        }

        /// <summary>
        ///     Write bytes to device.
        /// </summary>
        /// <param name="buffer">Bytes to write.</param>
        /// <param name="offset">Offset in <paramref name="buffer" /> at which to begin copying bytes to the device.</param>
        /// <param name="count">Number of bytes to write.</param>
        /// <returns>The awaitable task.</returns>
        public async Task WriteBytesAsync(byte[] buffer, int offset, int count)
        {
            if (_bleDevice == null)
            {
                throw new ArgumentNullException(nameof(_bleDevice));
            }

            // Makes one attempt plus up to _maxAutoRetries retries. The characteristic is looked
            // up again on every pass.
            for (int i = 0; i <= _maxAutoRetries; i++)
            {
                try
                {
                    IGattCharacteristic characteristic = await _bleDevice.GetCharacteristicsForService(ServiceUuid).FirstOrDefaultAsync(x => x.Uuid == TxCharacteristicUuid);
                    if (characteristic != null)
                    {
                        // Only count bytes starting at offset are written. Without a
                        // response from the device, success only means the write was queued
                        // locally.
                        await characteristic.WriteWithoutResponse(buffer.Skip(offset).Take(count).ToArray());
                        break;
                    }
                }
                catch (Exception)
                {
                    // A failed attempt waits 75 ms before the next one. When every attempt fails,
                    // or the characteristic is never found, the method returns without an error.
                    await SleepAsync(75);
                }
            }
        }

        private void NewFrameReceived(CharacteristicGattResult result)
        {
            foreach (byte oneByte in result.Data)
            {
                _queueRx.Enqueue(oneByte);
            }
        }

        #endregion
    }
}
