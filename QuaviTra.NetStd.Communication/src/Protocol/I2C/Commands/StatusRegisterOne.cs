/*
 * Reads this status register through the base helper with its own two-byte command, and clears it
 * with a separate two-byte write.
 */
using System.Collections;

namespace QuaviTra.NetStd.Communication.Protocol.I2C.Commands
{
    public class StatusRegisterOne : StatusRegister
    {
        private static readonly byte[] _readCmd = new byte[] { 0xF3, 0x2D };
        private static readonly byte[] _resetCmd = new byte[] { 0x30, 0x41 };

        public static async System.Threading.Tasks.Task<System.Collections.BitArray> ReadFromStatusRegister(II2CProtocol i2C)
        {
            return await ReadFromStatusRegister(i2C, _readCmd);
        }

        public static async System.Threading.Tasks.Task ResetStatusRegister(II2CProtocol i2C)
        {
            // This only writes the command; nothing reads the register back afterwards.
            await i2C.WriteAsync(_resetCmd);
        }
    }
}
