using QuaviTra.NetStd.Communication.Protocol.Modbus;
using System;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.MCP2221.Features.BaseFeature
{
    public class ReadMeasurementData
    {
        /// <summary>
        /// Read measured Data from a Register (Float)
        /// </summary>
        /// <param name="modbus">modbus protocol used for reading</param>
        /// <param name="registerAddress">adress register (index register)</param>
        /// <returns>result as floating point value</returns>
        public static async Task<double> ReadDataFromFloatRegisterAsync(IModbusProtocol modbus, ushort registerAddress)
        {
            // Reads two consecutive registers because one 32-bit float spans two 16-bit registers.
            var result = await modbus.ReadAsync(registerAddress, 2);

            // The low byte of each register comes first, and register 0 supplies the low half. For
            // example, registers [0x0000, 0x3F80] give bytes 00 00 80 3F, which is 1.0 on a
            // little-endian machine.
            var hex = new byte[] { (byte)(result[0] & 0xFF), (byte)((result[0] >> 8) & 0xFF), (byte)(result[1] & 0xFF), (byte)((result[1] >> 8) & 0xFF) };
            // BitConverter uses the host byte order, so this layout assumes a little-endian host.
            return BitConverter.ToSingle(hex, 0);
        }

        /// <summary>
        /// Read measured Data from a Register (Integer)
        /// </summary>
        /// <param name="modbus">modbus protocol used for reading</param>
        /// <param name="registerAddress">adress register (index register)</param>
        /// <param name="scale">divisor applied to the raw register value</param>
        /// <returns>scaled register value</returns>
        public static async Task<double> ReadDataFromIntRegisterAsync(IModbusProtocol modbus, ushort registerAddress, double scale)
        {
            var result = await modbus.ReadAsync(registerAddress, 1);
            // An empty answer yields NaN instead of a number.
            if (result != null && result.Length == 0)
                return double.NaN;

            // The raw value is divided by scale, so 2345 with a scale of 100 gives 23.45.
            return (result[0]) / scale;
        }
    }
}
