/*
 * Reads and writes the lower and upper relative humidity limits, stored as signed 16-bit registers
 * at 0x0C and 0x0E in hundredths, so 95.5 is stored as 9550.
 */
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Communication.Protocol.I2C.Commands
{
    public class LimitRH : CommandBase
    {
        private static readonly byte[] _cmd = { 0x71, 0x54 };
        private static readonly byte _memAddrLo = 0x0C;
        private static readonly byte _memAddrHi = 0x0E;

        public static async Task<(float lower, float upper)> ReadAsync(II2CProtocol i2c)
        {
            var lower = await Read2BytesWithDivisor(i2c, _cmd, _memAddrLo, 100);
            var upper = await Read2BytesWithDivisor(i2c, _cmd, _memAddrHi, 100);
            return (lower, upper);
        }

        /// <summary>
        /// Lower is written before upper, each followed by the write pause. Values must stay within
        /// ±327.67 to fit the register.
        /// </summary>
        public static async Task WriteAsync(II2CProtocol i2c, float lower, float upper)
        {
            await Write2BytesWithFactor(i2c, _cmd, _memAddrLo, lower, 100);
            await NVMWriteDelay();
            await Write2BytesWithFactor(i2c, _cmd, _memAddrHi, upper, 100);
            await NVMWriteDelay();
        }
    }
}
