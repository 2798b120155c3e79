/*
 * Tests driver helpers without attached hardware. A fake I2C slave plugged into the simulated
 * MCP2221 serves Modbus register reads and writes. The other tests check mode lookup, handle
 * checks, USB-HLK opening and BLE scanning when no device is present.
 */
using mcp2221_dll_m;
using QuaviTra.FTDI;
using QuaviTra.NetStd.Communication.Scan;
using QuaviTra.NetStd.Crc;
using QuaviTra.NetStd.MCP2221;

namespace QuaviTra.Tests.Drivers
{
    public class DriverTests
    {
        /// <summary>
        /// A Modbus RTU slave behind the simulated MCP2221: gets each frame without its slave byte over I2C
        /// and answers the same way (the CRC still covers the slave byte).
        /// </summary>
        private sealed class ModbusI2CSlave : ISimulatedI2CSlave
        {
            /// <summary>
            /// Writes at address 16 or above throw. Reads past the end return fewer registers.
            /// </summary>
            public ushort[] Registers = new ushort[16];
            /// <summary>
            /// Holds the last answer frame, without its slave byte, which Read returns until the
            /// next Write.
            /// </summary>
            private byte[] _answer = [];

            public int Write(byte slaveAddress, byte[] data)
            {
                // Shifting the I2C address right by one gives back the slave byte, restoring the
                // full RTU frame that the CRC was computed over.
                byte[] req = [(byte)(slaveAddress >> 1), .. data];
                // The CRC's low byte comes first, and a mismatch fails the test.
                Assert.Equal(Crc16Modbus.Get(req[..^2]), (ushort)(req[^2] | req[^1] << 8));
                // Both fields are big-endian: the start address, then the count for reads and
                // multiple writes, or the value for a single write.
                int start = req[2] << 8 | req[3], n = req[4] << 8 | req[5];
                if (req[1] == 3)
                {
                    // For example, reading 4 registers from 10 gives 3, 8, AB CD, 01 02, 00 07, 00
                    // 08.
                    byte[] pdu = [3, (byte)(2 * n), .. Registers.Skip(start).Take(n).SelectMany(r => new[] { (byte)(r >> 8), (byte)r })];
                    Answer(req[0], pdu);
                    return 0;
                }
                if (req[1] == 6)
                {
                    Registers[start] = (ushort)n;
                }
                else
                {
                    // Any other function is treated as a multiple write. Its values start at index
                    // 7, after the byte count at index 6.
                    for (int i = 0; i < n; i++)
                    {
                        Registers[start + i] = (ushort)(req[7 + 2 * i] << 8 | req[8 + 2 * i]);
                    }
                }
                // Writes are answered by echoing the function, the address, and the count or value
                // (bytes 1 to 5).
                Answer(req[0], req[1..6]);
                return 0;
            }

            private void Answer(byte slave, byte[] pdu)
            {
                // The CRC includes the slave byte even though the stored answer leaves it out.
                ushort crc = Crc16Modbus.Get([slave, .. pdu]);
                _answer = [.. pdu, (byte)crc, (byte)(crc >> 8)];
            }

            public int Read(byte slaveAddress, byte[] rxData, int count)
            {
                // Copies at most count bytes; if the answer is shorter, the rest of rxData is left
                // untouched.
                Array.Copy(_answer, rxData, Math.Min(count, _answer.Length));
                return 0;
            }
        }

        [Fact]
        public void ModbusOverMcp2221I2C_ReadsAndWritesHoldingRegisters()
        {
            var slave = new ModbusI2CSlave();
            slave.Registers[10] = 0xABCD;
            // Static hook: the simulated MCP2221 routes its I2C traffic to this slave.
            MCP2221.SimulatedI2CSlave = slave;
            var master = MCP2221_Port_Helper.InitMaster(null, MCP2221_Transport_Protocol.I2C, IntPtr.Zero, 95);

            // Register 11 is set by a single write and 12–13 by a multiple write, then 10 to 13
            // are read back together.
            master.WriteSingleRegister(95, 11, 0x0102);
            master.WriteMultipleRegisters(95, 12, [7, 8]);
            Assert.Equal(new ushort[] { 0xABCD, 0x0102, 7, 8 }, master.ReadHoldingRegisters(95, 10, 4));
            MCP2221_Port_Helper.Close(IntPtr.Zero, null, master);
        }

        [Fact]
        public void Mcp2221GetMode_WithNoBridge_IsUndefined()
        {
            Assert.Equal(MCP2221_Transport_Protocol.Undefined, MCP2221Helper.GetMode());
        }

        [Fact]
        public void Mcp2221InvalidHandle_Accepts64BitPointer()
        {
            // A pointer above 32 bits must count as valid, while -1 must count as invalid.
            Assert.False(((IntPtr)0x1_0000_0000L).InvalidHandle());
            Assert.True(((IntPtr)(-1)).InvalidHandle());
        }

        [Fact]
        public void UsbHlkAdapterTryOpen_WithNoneAttached_ReportsNotFound()
        {
            Assert.False(USBHLKAdapter.TryOpen("COM3", out var adapter, out var result));
            Assert.Null(adapter);
            Assert.Equal(new USBHLKAdapterResult(I2CStatus.NotInitialized, FTD2XX_NET.FTDI.FT_STATUS.FT_OTHER_ERROR, "No USB-HLK adapter found at COM3."), result);
        }

        [Fact]
        public async Task BleScan_WithNoAdapter_EndsWithNoDevice()
        {
            var scan = DeviceScan.StartBLEAsync();
            // WhenAny with a 5-second delay keeps the test from hanging. Same checks that the
            // scan, not the delay, finished first.
            Assert.Same(scan, await Task.WhenAny(scan, Task.Delay(5000)));
            Assert.Empty((await scan).EE31);
        }
    }
}
