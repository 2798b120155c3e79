/*
 * Reads six bytes from the I2C device without sending a command and decodes temperature and
 * relative humidity. If the read throws, both values are NaN.
 */
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Communication.Protocol.I2C.Commands
{
    public class MeasurementRHTSingle
    {
        public static async System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyDictionary<MVCode, double>> ReadAsync(II2CProtocol i2c)
        {
            byte[] result = System.Array.Empty<byte>();
            try
            {
                result = await i2c.ReadAsync(6, true, new int[] { 2, 5 });
            }
            catch (System.Exception)
            {
                return new System.Collections.Generic.Dictionary<MVCode, double>() { { MVCode.Temperature_degC, double.NaN }, { MVCode.Rel_humidity, double.NaN } };
            }

            // The two bytes are swapped for BitConverter on a little-endian host, so 0x09,0xC4
            // gives 2500, which is 25.00 °C.
            double temp = (double)System.BitConverter.ToInt16(new byte[] { result[1], result[0] }, 0) / 100;
            // The low two bits of byte 4 are cleared; for example, 0x13,0x8B gives 4864 + 136 =
            // 5000, which is 50.00 % RH.
            double humidity = ((double)((result[3] << 8) + (result[4] & 0xFC))) / 100;

            return new System.Collections.Generic.Dictionary<MVCode, double>() { { MVCode.Temperature_degC, temp }, { MVCode.Rel_humidity, humidity } };
        }
    }
}
