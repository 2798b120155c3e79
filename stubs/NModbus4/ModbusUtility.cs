// Stand-in for NModbus4 (Modbus.Utility.ModbusUtility): the RTU checksum.
using QuaviTra.NetStd.Crc;

namespace Modbus.Utility
{
    public static class ModbusUtility
    {
        /// <summary>
        /// CRC-16/Modbus of the data, low byte first as it goes on the wire.
        /// </summary>
        public static byte[] CalculateCrc(byte[] data)
        {
            ushort crc = Crc16Modbus.Get(data);
            return new[] { (byte)(crc & 0xFF), (byte)(crc >> 8) };
        }
    }
}
