/*
 * Reads a nine-byte identification block from the device with a fixed command and turns it into a
 * serial string and a chip type. ReadAsync is the only way to build an instance, and the
 * constructor does all the decoding from the raw bytes, which it keeps as RawData.
 */
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Communication.Protocol.I2C.Commands
{
    public class AsicID
    {
        private static readonly byte[] _cmd = { 0x70, 0x29 };
        private static readonly int _readLength = 9;

        private AsicID(byte[] rawData)
        {
            RawData = rawData;
            // Serial is built from bytes 0 to 7. Bytes 0 and 1 appear in order, then each
            // following pair is swapped, so bytes 2 and 3 holding 0x12, 0x34 appear as "3412". The
            // array therefore needs at least eight bytes.
            Serial = string.Format($"{rawData[0]:X2}{rawData[1]:X2}{rawData[3]:X2}{rawData[2]:X2}{rawData[5]:X2}{rawData[4]:X2}{rawData[7]:X2}{rawData[6]:X2}");
            Type = AsicType.Unknown;
            if (rawData[0] == 0x1C && rawData[1] == 0x46)
            {
                switch (rawData[3])
                {
                    case 0x00: Type = AsicType.HTE005; break;
                    case 0x02: Type = AsicType.HTE501; break;
                    case 0x03: Type = AsicType.HTE002; break;
                    case 0x04: Type = AsicType.TEE501; break;
                    case 0x05: Type = AsicType.TEE002; break;
                    case 0x06: Type = AsicType.HTE301; break;
                    case 0x07: Type = AsicType.TEE301; break;
                    case 0x08: Type = AsicType.HTE701; break;
                    case 0x09: Type = AsicType.HTE003; break;
                    case 0x0A: Type = AsicType.HTE004; break;
                    case 0x0B: Type = AsicType.TDE501; break;
                    case 0x0C: Type = AsicType.TDE502; break;
                }
            }
        }

        public byte[] RawData { get; }
        public string Serial { get; }
        public AsicType Type { get; }
        public static async Task<AsicID> ReadAsync(II2CProtocol i2c)
        {
            return new AsicID(await i2c.ReadAsync(_cmd, _readLength));
        }
    }
}
