/*
 * Pins each CRC helper to a known result for a fixed input, and shows that Crc8PageMemory can be
 * chained through its start value.
 */
using System.Text;
using QuaviTra.NetStd.Crc;

namespace QuaviTra.Tests.Crc
{
    public class CrcTests
    {
        [Fact]
        public void Crc16Modbus_OfCheckString_IsStandardValue()
        {
            Assert.Equal(0x4B37, Crc16Modbus.Get(Encoding.ASCII.GetBytes("123456789")));
        }

        [Fact]
        public void CrcEE31_IsByteSumModulo256()
        {
            // The ASCII digits 1 to 9 are the bytes 49 to 57, which sum to 477, and 477 − 256 =
            // 221 = 0xDD.
            Assert.Equal(0xDD, CrcEE31.Get(Encoding.ASCII.GetBytes("123456789")));
        }

        [Fact]
        public void Crc8OneWireFF_OfBEEF_Is92()
        {
            Assert.Equal(0x92, Crc8OneWireFF.Get(new byte[] { 0xBE, 0xEF }));
        }

        [Fact]
        public void Crc8PageMemory_MatchesPoly97_AndChains()
        {
            byte[] data = Encoding.ASCII.GetBytes("123456789");
            Assert.Equal(0x94, Crc8PageMemory.Get(0, data));
            // The CRC of the first four bytes, started at 0x5A, becomes the start value for the
            // remaining five bytes.
            Assert.Equal(0xA8, Crc8PageMemory.Get(Crc8PageMemory.Get(0x5A, data.Take(4)), data.Skip(4)));
        }
    }
}
