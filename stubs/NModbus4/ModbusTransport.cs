// Stand-in for NModbus4 (Modbus.IO.ModbusTransport with its RTU transport): frames, sends and checks Modbus RTU messages.
using Modbus.Utility;

namespace Modbus.IO
{
    public class ModbusTransport : IDisposable
    {
        private const byte Acknowledge = 5;
        private const byte SlaveDeviceBusy = 6;
        /// <summary>
        /// A fixed wait in this stub, whereas NModbus4 exposes it as the settable
        /// WaitToRetryMilliseconds property, 250 by default.
        /// </summary>
        private const int WaitToRetryMilliseconds = 250;

        private IStreamResource _streamResource;

        internal ModbusTransport(IStreamResource streamResource)
        {
            _streamResource = streamResource;
        }

        /// <summary>
        /// Number of repeats after a failed attempt (IO, timeout or format errors, slave busy).
        /// </summary>
        public int Retries { get; set; } = 3;

        public int ReadTimeout
        {
            get => _streamResource.ReadTimeout;
            set => _streamResource.ReadTimeout = value;
        }

        public int WriteTimeout
        {
            get => _streamResource.WriteTimeout;
            set => _streamResource.WriteTimeout = value;
        }

        /// <summary>
        /// Sends [slave, function, pdu, crc] and returns the checked response frame (CRC included).
        /// </summary>
        internal byte[] UnicastMessage(byte slaveAddress, byte functionCode, byte[] pdu, Action<byte[]> validateResponse)
        {
            int attempt = 1;
            while (true)
            {
                try
                {
                    Write(slaveAddress, functionCode, pdu);
                    byte[] response;
                    bool readAgain;
                    do
                    {
                        readAgain = false;
                        response = ReadResponse();
                        if (response[1] > 0x80)
                        {
                            readAgain = response[2] == Acknowledge;
                            if (!readAgain)
                            {
                                throw new SlaveException(response[0], response[1], response[2]);
                            }
                            Thread.Sleep(WaitToRetryMilliseconds);
                        }
                    }
                    while (readAgain);

                    if (response[1] != functionCode)
                    {
                        throw new IOException($"Received response with unexpected Function Code. Expected {functionCode}, received {response[1]}.");
                    }
                    if (response[0] != slaveAddress)
                    {
                        throw new IOException($"Response slave address does not match request. Expected {slaveAddress}, received {response[0]}.");
                    }
                    validateResponse(response);
                    return response;
                }
                catch (SlaveException e)
                {
                    if (e.SlaveExceptionCode != SlaveDeviceBusy || attempt++ > Retries)
                    {
                        throw;
                    }
                    Thread.Sleep(WaitToRetryMilliseconds);
                }
                catch (Exception e) when (e is IOException || e is TimeoutException || e is FormatException || e is NotImplementedException)
                {
                    if (attempt++ > Retries)
                    {
                        throw;
                    }
                }
            }
        }

        private void Write(byte slaveAddress, byte functionCode, byte[] pdu)
        {
            byte[] frame = new byte[pdu.Length + 4];
            frame[0] = slaveAddress;
            frame[1] = functionCode;
            Array.Copy(pdu, 0, frame, 2, pdu.Length);
            byte[] crc = ModbusUtility.CalculateCrc(frame[..^2]);
            frame[^2] = crc[0];
            frame[^1] = crc[1];

            _streamResource.DiscardInBuffer();
            _streamResource.Write(frame, 0, frame.Length);
        }

        private byte[] ReadResponse()
        {
            byte[] frameStart = Read(4);
            byte[] frameEnd = Read(ResponseBytesToRead(frameStart));
            byte[] frame = [.. frameStart, .. frameEnd];

            byte[] crc = ModbusUtility.CalculateCrc(frame[..^2]);
            if (crc[0] != frame[^2] || crc[1] != frame[^1])
            {
                throw new IOException($"Checksums failed to match {string.Join(", ", frame)}");
            }
            return frame;
        }

        private static int ResponseBytesToRead(byte[] frameStart)
        {
            byte functionCode = frameStart[1];
            if (functionCode > 0x80)
            {
                return 1;
            }
            switch (functionCode)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                    return frameStart[2] + 1;
                case 5:
                case 6:
                case 15:
                case 16:
                    return 4;
                default:
                    throw new NotImplementedException($"Function code {functionCode} not supported.");
            }
        }

        private byte[] Read(int count)
        {
            byte[] frameBytes = new byte[count];
            int numBytesRead = 0;
            while (numBytesRead != count)
            {
                numBytesRead += _streamResource.Read(frameBytes, numBytesRead, count - numBytesRead);
            }
            return frameBytes;
        }

        public void Dispose()
        {
            _streamResource?.Dispose();
            _streamResource = null;
        }
    }
}
