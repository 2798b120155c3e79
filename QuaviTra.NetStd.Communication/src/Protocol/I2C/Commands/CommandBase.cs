/*
 * Shared helpers for commands that keep values in two-byte signed device registers. Reads turn the
 * register into a scaled number by dividing or multiplying, and writes scale a number back, cast
 * it to short and send it with a memory address. Derived command classes call these one register
 * at a time and await NVMWriteDelay after each write.
 */
using QuaviTra.DataTypeConverter;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Communication.Protocol.I2C.Commands
{
    public class CommandBase
    {
        protected static async Task<float> Read2BytesWithDivisor(II2CProtocol i2c, byte[] cmd, byte addr, float divisor)
        {
            return ByteConverter.ToInt16(await i2c.ReadAsync(cmd, addr, 2)) / divisor;
        }

        protected static async Task<double> Read2BytesWithDivisor(II2CProtocol i2c, byte[] cmd, byte addr, double divisor)
        {
            return ByteConverter.ToInt16(await i2c.ReadAsync(cmd, addr, 2)) / divisor;
        }

        protected static async Task<double> Read2BytesWithFactor(II2CProtocol i2c, byte[] cmd, byte addr, double factor)
        {
            return ByteConverter.ToInt16(await i2c.ReadAsync(cmd, addr, 2)) * factor;
        }

        /// <summary>
        /// The value times the factor is cast to short, dropping the fraction toward zero, so
        /// 12.345 with factor 100 is stored as 1234.
        /// </summary>
        protected static async Task Write2BytesWithFactor(II2CProtocol i2c, byte[] cmd, byte addr, float value, float factor)
        {
            var writeBuffer = new byte[2];
            ByteConverter.CopyToArray((short)(value * factor), writeBuffer, 0);
            await i2c.WriteAsync(cmd, addr, writeBuffer);
        }

        protected static async Task Write2Bytes(II2CProtocol i2c, byte[] cmd, byte addr, short value)
        {
            var writeBuffer = new byte[2];
            ByteConverter.CopyToArray(value, writeBuffer, 0);
            await i2c.WriteAsync(cmd, addr, writeBuffer);
        }

        protected static async Task Write2BytesWithDivisor(II2CProtocol i2c, byte[] cmd, byte addr, double value, double divisor)
        {
            var writeBuffer = new byte[2];
            ByteConverter.CopyToArray((short)(value / divisor), writeBuffer, 0);
            await i2c.WriteAsync(cmd, addr, writeBuffer);
        }

        /// <summary>
        /// A fixed 10 ms pause that sends nothing to the device.
        /// </summary>
        protected static Task NVMWriteDelay()
        {
            return Task.Delay(10);
        }
    }
}
