/*
 * Implements device transfers for one slave address on top of an I2C transmission layer. Each read
 * and write runs the blocking layer call on a thread-pool task inside one lock, so transfers on
 * the same instance never overlap. A failed transfer is retried until three attempts have failed,
 * and then the last exception is rethrown. Memory-address writes append a CRC, while
 * memory-address reads skip the CRC check. The lock covers only a single call, so a caller's read
 * followed by a write can be interleaved with other callers.
 */
using QuaviTra.NetStd.Communication.TransmissionLayer;
using QuaviTra.NetStd.Crc;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Communication.Protocol.I2C
{
    internal class I2CProtocol : II2CProtocol
    {
        private readonly ITransmissionLayerI2C _transmissionLayer;
        private readonly object _lockCommunication = new object();

        /// <summary>
        /// The loops count attempts, so 3 means three tries in total: counter goes 1, 2, 3 and the
        /// third failure is rethrown.
        /// </summary>
        private readonly int _retryCount = 3; // retry count in case of CRC errors and/or timeouts
        public I2CProtocol(byte slaveAddress,
            ITransmissionLayerI2C transmissionLayer)
        {
            SlaveAddress = slaveAddress;
            _transmissionLayer = transmissionLayer;
        }

        public byte SlaveAddress { get; }

        public void Close()
        {
            _transmissionLayer?.Close();
        }

        public void SoftClose()
        {
            _transmissionLayer?.SoftClose();
        }

        public bool SetClockDivisor(int clockDivisor)
        {
            // Returns false when no transmission layer was given.
            return _transmissionLayer?.SetClockDivisor(clockDivisor) ?? false;
        }

        public async Task<byte[]> ReadAsync(byte[] cmd,
            int length,
            bool checkCrc = true,
            int[] crcBytes = default,
            bool stopAfterSend = false)
        {
            return await Task.Run(() =>
            {
                lock (_lockCommunication)
                {
                    byte[] receiveBytes = Array.Empty<byte>();

                    int counter = 0;
                    while (_retryCount > counter++)
                    {
                        try
                        {
                            // A null or empty command means a plain read. Otherwise the command
                            // and the reply go through WriteReadBytes, with stopAfterSend passed
                            // through.
                            if (cmd == null || cmd.Length == 0)
                            { receiveBytes = _transmissionLayer!.ReadBytes(SlaveAddress, length); }
                            else
                            { receiveBytes = _transmissionLayer.WriteReadBytes(SlaveAddress, cmd, length, stopAfterSend); }

                            // A reply of the wrong length counts as a failed attempt, like any
                            // other exception, and is retried.
                            if (receiveBytes.Length != length)
                            { throw new IOException($"Length mismatch (received {receiveBytes.Length}, expected: {length})"); }

                            if (checkCrc)
                            { CheckCRC(receiveBytes, crcBytes); }
                            break;
                        }
                        catch (Exception)
                        {
                            if (counter >= _retryCount)
                            { throw; }
                        }
                    }

                    return receiveBytes;
                }
            });
        }

        public async Task<byte[]> ReadAsync(byte[] cmd,
            byte memAddr,
            int length)
        {
            // Appends the memory address to the command, so {0x71, 0x54} and 0x20 become {0x71,
            // 0x54, 0x20}. The reply is not CRC-checked.
            var allCmd = new byte[cmd.Length + 1];
            Array.Copy(cmd, allCmd, cmd.Length);
            allCmd[cmd.Length] = memAddr;
            return await ReadAsync(allCmd, length, checkCrc: false);
        }

        public async Task<byte[]> ReadAsync(byte memAddr, int length, bool stopAfterSend)
        {
            return await ReadAsync(new[] { memAddr }, length, checkCrc: false, crcBytes: default, stopAfterSend: stopAfterSend);
        }

        public async Task<byte[]> ReadAsync(int length, bool checkCRC = false, int[] crcBytes = default)
        {
            return await ReadAsync(Array.Empty<byte>(), length, checkCRC, crcBytes);
        }

        public async Task WriteAsync(byte[] cmd)
        {
            await Task.Run(() =>
            {
                lock (_lockCommunication)
                {
                    int counter = 0;
                    while (_retryCount > counter++)
                    {
                        try
                        {
                            _transmissionLayer!.WriteBytes(SlaveAddress, cmd);
                            break;
                        }
                        catch (Exception)
                        {
                            if (counter >= _retryCount)
                            { throw; }
                        }
                    }
                }
            });
        }

        public async Task WriteAsync(byte[] cmd, byte memAddr, byte[] data)
        {
            // The frame layout is command, address, data, CRC, and the CRC covers only the address
            // and data. Two command bytes and two data bytes give six bytes, with the CRC computed
            // over bytes 2 to 4.
            var src = new byte[cmd.Length + 1 + data.Length + 1];
            Array.Copy(cmd, src, cmd.Length);
            src[cmd.Length] = memAddr;
            Array.Copy(data, 0, src, cmd.Length + 1, data.Length);
            src[^1] = Crc8OneWireFF.Get(src.Skip(cmd.Length).Take(1 + data.Length).ToArray());
            await WriteAsync(src);
        }

        public async Task WriteAsync(byte memAddr, byte[] data)
        {
            // Sends the address and then the data, with no CRC byte.
            var cmdData = new byte[1 + data.Length];
            cmdData[0] = memAddr;
            Array.Copy(data, 0, cmdData, 1, data.Length);
            await WriteAsync(cmdData);
        }

        /// <summary>
        /// Each listed index names a CRC byte covering the bytes after the previous CRC byte up to
        /// it. Without a list, the last byte covers all the others. For example, a six-byte buffer
        /// with indices {2, 5} checks bytes 0 and 1 against byte 2, and bytes 3 and 4 against byte
        /// 5. Indices must increase, since a smaller later index gives an empty range.
        /// </summary>
        private static void CheckCRC(byte[] buffer, int[] crcBytes = default)
        {
            var offset = 0;
            foreach (var index in crcBytes ?? new[] { buffer.Length - 1 })
            {
                if (index >= buffer.Length)
                { throw new CrcException($"CRC byte {index} out of received buffer length {buffer.Length}"); }

                var crcReceived = buffer[index];

                var bytesToCheck = buffer.Skip(offset).Take(index - offset).ToArray();
                offset = index + 1;

                var crcCalculated = Crc8OneWireFF.Get(bytesToCheck);
                if (crcReceived != crcCalculated)
                { throw new CrcException($"CRC8 mismatch (received {crcReceived:X2}, calculated: {crcCalculated:X2})"); }
            }
        }
    }
}
