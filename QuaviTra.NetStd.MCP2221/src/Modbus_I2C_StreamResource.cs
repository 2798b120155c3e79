/*
 * Carries Modbus RTU frames over the MCP2221 I2C bus. Write drops the address byte, sends the rest
 * and records the register count the request asks for. Read then fetches one I2C block sized from
 * that count, returns its first part, and queues the rest for later reads until DiscardInBuffer
 * clears it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using mcp2221_dll_m;
using Modbus.IO;using Modbus.Utility;

#nullable enable

namespace QuaviTra.NetStd.MCP2221
{
    using MCP2221 = mcp2221_dll_m.MCP2221;

    public sealed class Modbus_I2C_StreamResource : IStreamResource
    {
        /// <summary>
        /// The counter is static, so failures are counted across all instances. A success resets
        /// it, and the sixth consecutive failure throws and resets it.
        /// </summary>
        private static byte _errorCount;

        private nint           _deviceHandle = IntPtr.Zero;
        private byte           _i2cAddress;
        private Queue<byte>    _i2cRxQueue = new Queue<byte>();
        private int            _NrOfRegHint;

        public int    ReadTimeout  { get; set; } = -1;
        public int    WriteTimeout { get; set; } = -1;
                                                 
        public Modbus_I2C_StreamResource(nint deviceHandle, byte i2cAddress)
        {
            if (deviceHandle == IntPtr.Zero)
            {
                throw new Exception("Invalid MCP2221 device handle");
            }
            _deviceHandle = deviceHandle;
            _i2cAddress = i2cAddress;
        }

        public int InfiniteTimeout => Timeout.Infinite;

        public void DiscardInBuffer()
        {
            _i2cRxQueue.Clear();
            _NrOfRegHint = 0;
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            if (_i2cRxQueue.Count == 0)
            {
                // The read length is four plus the larger of count and two bytes per hinted
                // register; for example, count 3 with hint 10 reads 4 + 20 = 24 bytes.
                byte[] read_p  = new byte[4 + Math.Max(count, 2 * _NrOfRegHint)];
                // Shifting left by one moves the 7-bit slave address into the upper bits of the
                // I2C address byte.
                int    ret     = MCP2221.M_Mcp2221_I2cReadRestart(_deviceHandle, ( uint )read_p.Length, ( byte )(_i2cAddress << 1), 0x00, read_p);
                if (ret != 0)
                {
                    _errorCount++;
                    if (_errorCount > 5)
                    {
                        _errorCount = 0;
                        throw new Exception($"M_Mcp2221_I2cReadRestart failed with error code {ret}! And ErrorCount > 5!!!");
                    }
                    Trace.WriteLine($"M_Mcp2221_I2cReadRestart failed with error code {ret}");
                    return 0;
                }
                else
                {
                    _errorCount = 0;
                    // _i2cAddress is restored as the frame's first byte, mirroring its removal in
                    // Write. Then count - 1 bytes are copied, and read_p[count - 1] onward is
                    // queued, which is 22 bytes in the example above.
                    buffer[ 0 ] = _i2cAddress;
                    Array.Copy(read_p, 0, buffer, ( 1 + offset ), ( count - 1 ));
                    for (int i = count - 1; i < read_p.Length; i++)
                    {
                        _i2cRxQueue.Enqueue(read_p[ i ]);
                    }
                    return count;
                }
            }
            // Later calls are served from the queue without touching the bus.
            for (int i = 0; i < count; i++)
            {
                if (_i2cRxQueue.Count == 0)
                {
                    break;
                }
                buffer[ i ] = _i2cRxQueue.Dequeue();
            }
            return count;
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            // Drops buffer[0], the slave address, because the I2C address byte carries it.
            byte[] data = new byte[ buffer.Length - 1 ];
            Array.Copy(buffer, 1, data, 0, data.Length);

            int ret = MCP2221.M_Mcp2221_I2cWrite(_deviceHandle, ( uint )data.Length, ( byte )(_i2cAddress << 1), 0x00, data);
            if (ret != 0)
            {
                _errorCount++;
                if (_errorCount > 5)
                {
                    _errorCount = 0;
                    throw new Exception($"M_Mcp2221_I2cWrite failed with error code {ret}! And ErrorCount > 5!!!");
                }
            }
            else
            {
                _errorCount = 0;
            }
            // Bytes 4 and 5 of the request are taken as the register count for the next read, except
            // for a single-register write (function 0x06), where they hold the value; this requires
            // a buffer of at least 6 bytes.
            _NrOfRegHint = buffer[ 1 ] == 0x06 ? 0 : (( buffer[ 4 ] << 8 ) | buffer[ 5 ]);
        }

        public void Dispose()
        {
            // Zeroing the handle makes a second Dispose do nothing.
            if (_deviceHandle != IntPtr.Zero)
            {
                MCP2221.M_Mcp2221_Close(_deviceHandle);
            }
            _deviceHandle = IntPtr.Zero;
        }
    }
}
