/*
 * Sends a fixed two-byte command to the device with no data and reads nothing back.
 */
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Communication.Protocol.I2C.Commands
{
    public class Break
    {
        private static readonly byte[] _cmd = { 0x30, 0x93 };
        public static async Task WriteAsync(II2CProtocol i2c)
        {
            await i2c.WriteAsync(_cmd);
        }
    }
}
