/*
 * Reads another status register through the shared base helper. Its read command differs from
 * StatusRegisterOne only in the second byte, and it has no reset.
 */
using System.Collections;

namespace QuaviTra.NetStd.Communication.Protocol.I2C.Commands
{
    public class StatusRegisterTwo : StatusRegister
    {
        private static readonly byte[] _readCmd = new byte[] { 0xF3, 0x52 };

        public static async System.Threading.Tasks.Task<BitArray> ReadFromStatusRegisterAsync(II2CProtocol i2C)
        {
            return await ReadFromStatusRegister(i2C, _readCmd);
        }
    }
}
