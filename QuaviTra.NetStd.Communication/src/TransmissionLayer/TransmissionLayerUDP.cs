/*
 * Carries the byte stream over UDP datagrams exchanged with one remote endpoint. Each write is
 * prefixed with a newly built UDPFrameHeader and sent as one datagram. Each read takes exactly one
 * datagram, checks its header and copies its data part into the caller's buffer. Unlike the UART
 * layer, each instance creates its own single-entry lock, and equality rests only on the remote
 * endpoint.
 */
using QuaviTra.NetStd.Communication.Logging;
using QuaviTra.NetStd.Communication.TransmissionLayer.UDP;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

#nullable enable
namespace QuaviTra.NetStd.Communication.TransmissionLayer
{
    internal class TransmissionLayerUDP : ITransmissionLayer
    {
        private static readonly ILogger Logger = LogManager.GetLogger(nameof(TransmissionLayerUDP));

        private readonly UdpClient _udp;
        private readonly IPEndPoint _endPoint;

        /// <inheritdoc cref="ITransmissionLayer.CommunicationLock"/>
        public SemaphoreSlim CommunicationLock { get; } = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Initializes a new instance of the <see cref="TransmissionLayerUDP"/> class.
        /// </summary>
        /// <param name="udp">The UDP client used for communication.</param>
        /// <param name="endPoint">The remote endpoint of the device.</param>
        public TransmissionLayerUDP(UdpClient udp, IPEndPoint endPoint)
        {
            _udp = udp;
            _endPoint = endPoint;
        }

        /// <inheritdoc cref="ITransmissionLayer.BytesToRead"/>
        public int BytesToRead => 1;

        /// <inheritdoc cref="ITransmissionLayer.BytesToWrite"/>
        public int BytesToWrite => 0;

        /// <inheritdoc cref="ITransmissionLayer.Connected"/>
        public bool Connected => _udp.Client?.Connected ?? false;

        /// <inheritdoc cref="ITransmissionLayer.InterfaceId"/>
        public string InterfaceId => _endPoint.ToString();

        /// <inheritdoc cref="ITransmissionLayer.IsOmniportTunnel"/>
        public bool IsOmniportTunnel => false;

        /// <inheritdoc cref="ITransmissionLayer.Disconnect"/>
        public void Disconnect()
        {
            // Passing true keeps the socket reusable; when the client has no socket nothing
            // happens.
            _udp.Client?.Disconnect(true);
        }

        /// <inheritdoc cref="ITransmissionLayer.EnsureConnection"/>
        public void EnsureConnection()
        {
            if (!Connected)
            {
                // Connecting fixes _endPoint as the default remote host, which the endpoint-less
                // SendAsync call in WriteBytesAsync relies on.
                _udp.Connect(_endPoint);
            }
        }

        /// <inheritdoc cref="object.Equals(object?)"/>
        public override bool Equals(object? obj)
        {
            return
                obj is TransmissionLayerUDP transmissionLayerUDP && // and it's same object type
                _endPoint.Equals(transmissionLayerUDP._endPoint); // and it's same endpoint
        }

        /// <inheritdoc cref="object.GetHashCode()"/>
        public override int GetHashCode()
        {
            // Built only from the endpoint hash, which keeps it consistent with Equals.
            return -1242672213 + _endPoint.GetHashCode();
        }

        /// <inheritdoc cref="ITransmissionLayer.ReadBytesAsync(byte[], int, int)"/>
        public async Task<int> ReadBytesAsync(byte[] buffer, int offset, int count)
        {
            // get next datagram and check for header ...
            var data = await _udp.ReceiveAsync();
            // A datagram shorter than a header throws, while the checks below discard the datagram
            // and return 0 instead.
            if (data.Buffer.Length < UDPFrameHeader.Size)
            {
                throw new Exception($"Invalid UDP frame (expected at least {UDPFrameHeader.Size} bytes, received {data.Buffer.Length} bytes).");
            }

            // check for source endpoint ...
            if (!data.RemoteEndPoint.Equals(_endPoint))
            {
                Logger.LogError("Invalid UDP frame (endpoint mismatch).");
                // The datagram is consumed either way, so a 0 result does not mean the stream has
                // ended.
                return 0;
            }

            // check for correct RxData function of header ...
            var header = UDPFrameHeader.Create(data.Buffer.Take(UDPFrameHeader.Size).ToArray());
            // The header is parsed from a copy of the first 26 bytes, because Create accepts only
            // arrays of exactly that length.
            if (header.Function != UDPFunc.RxData)
            {
                Logger.LogError("Invalid UDP frame (expected function {func}, received {header}).", UDPFunc.TxDataResponse, header.Function);
                return 0;
            }

            // check data size against datagram payload and destination buffer ...
            int payloadSize = data.Buffer.Length - UDPFrameHeader.Size;
            if (header.DataSize > payloadSize)
            {
                Logger.LogError("Invalid UDP frame (data size {size} exceeds payload of {payload} bytes).", header.DataSize, payloadSize);
                return 0;
            }
            // count is never consulted: the copy length comes from DataSize and is bounded only by
            // the space after offset. A 36-byte datagram with DataSize 10 read into a 64-byte
            // buffer at offset 0 copies bytes 26 to 35 and returns 10; the same frame at offset 60
            // is rejected because 10 exceeds the 4 bytes left.
            if (offset < 0 || offset > buffer.Length || header.DataSize > buffer.Length - offset)
            {
                Logger.LogError("Invalid UDP frame (data size {size} exceeds receive buffer).", header.DataSize);
                return 0;
            }

            // move data out of the datagram
            Array.Copy(data.Buffer, UDPFrameHeader.Size, buffer, offset, header.DataSize);
            return header.DataSize;
        }

        /// <inheritdoc cref="ITransmissionLayer.SleepAsync(int)"/>
        public async Task SleepAsync(int milliSeconds)
        {
            await Task.Delay(milliSeconds);
        }

        /// <inheritdoc cref="ITransmissionLayer.WriteBytesAsync(byte[], int, int)"/>
        public async Task WriteBytesAsync(byte[] buffer, int offset, int count)
        {
            // Convert.ToUInt16 throws OverflowException for a count above 65535, so such writes
            // fail before anything is sent. A count of 10 gives a 36-byte frame.
            var header = UDPFrameHeader.Create((UDPFunc)'2', Convert.ToUInt16(count));
            var frame = new byte[UDPFrameHeader.Size + count];
            Array.Copy(header.Content, frame, header.Content.Length);
            Array.Copy(buffer, offset, frame, header.Content.Length, count);
            // The number of bytes sent is only logged and is not reported to the caller.
            var response = await _udp.SendAsync(frame, frame.Length);
            if (Logger.IsEnabled(LogLevel.Debug))
            {
                Logger.LogDebug("Sent {sent} bytes (of {len}) to {id}", response, frame.Length, InterfaceId);
            }
        }
    } // class
} // namespace
