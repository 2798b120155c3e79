/*
 * Reads a 16-bit status register over I2C: a derived class supplies the command, three bytes are
 * read, and the first two become a BitArray.
 */
using System.Collections;
using System.Linq;

namespace QuaviTra.NetStd.Communication.Protocol.I2C.Commands
{
    public abstract class StatusRegister
    {
        protected static async System.Threading.Tasks.Task<BitArray> ReadFromStatusRegister(II2CProtocol i2C, byte[] cmd)
        {
            byte[]? statusBits = await i2C.ReadAsync(cmd, 3, true, new int[] { 2 });
            byte[]? result = statusBits?.Take(2).ToArray() ?? null;

            if (result != null && result.Count() == 2)
            {
                // The bytes are swapped so that bit 0 is the lowest bit of the second byte; for
                // example, 0x80,0x01 sets bits 0 and 15.
                return new BitArray(new byte[] { result[1], result[0] });
            }

            // A null or short read gives an empty BitArray instead of an exception, so callers
            // should check Length.
            return new BitArray(0);
        }
    }

    public class StatusRegisterEntry
    {
        public short BitNumber { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Value { get; set; }
    }
}
