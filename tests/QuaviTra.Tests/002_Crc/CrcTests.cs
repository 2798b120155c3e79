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
    }
}
