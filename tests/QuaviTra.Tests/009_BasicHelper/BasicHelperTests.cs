using System.Text;
using QuaviTra.DataTypeConverter;

namespace QuaviTra.Tests.BasicHelper
{
    public class BasicHelperTests
    {
        [Fact]
        public void ByteConverter_RoundTrips_LittleEndianByDefault_BigEndianWhenReversed()
        {
            var data = new byte[8];
            ByteConverter.CopyToArray<ushort>(0x1234, data, 1);
            ByteConverter.CopyToArray(1.5f, data, 3);
            Assert.Equal(new byte[] { 0, 0x34, 0x12, 0, 0, 0xC0, 0x3F, 0 }, data);
            Assert.Equal(0x1234, data.ToUInt16(1));
            Assert.Equal(0x3412, data.ToUInt16(1, true));
            Assert.Equal(1.5f, data.ToFloat(3));

            var list = new List<byte>();
            ByteConverter.AppendToList(0x01020304u, list);
            Assert.Equal(0x04030201u, list.ToArray().ToUInt32(0, true));
        }

        [Fact]
        public void UInt16Converter_ParsesHexPrefix_AndExtractStringContent_StopsAtNul()
        {
            Assert.Equal(0x1A2B, UInt16Converter.Parse("0x1A2B", null));
            Assert.Equal("AB", StringHelper.ExtractStringContent(Encoding.ASCII.GetBytes("xAB\0CD"), 1, 5));
        }
    }
}
