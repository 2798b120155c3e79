/*
 * Reads and writes the measurement interval as a signed 16-bit register at 0x08 counting 50 ms
 * steps. Raw 20 reads as 1000 ms, and writing 1020 ms stores 20 because the fraction is dropped.
 */
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Communication.Protocol.I2C.Commands
{
    public class MeasurementInterval : CommandBase
    {
        private static readonly byte _memAddr = 0x08;
        private static readonly byte[] _cmd = { 0x71, 0x54 };

        public static async Task<double> ReadAsync(II2CProtocol i2c)
        {
            return await Read2BytesWithFactor(i2c, _cmd, _memAddr, 50);
        }

        public static async Task WriteAsync(II2CProtocol i2c, double intervalMs)
        {
            await Write2BytesWithDivisor(i2c, _cmd, _memAddr, intervalMs, 50d);
            await NVMWriteDelay();
        }
    }
}
