/*
 * Sends a two-byte command, then reads six bytes and decodes temperature and relative humidity.
 * Any exception from the read gives NaN for both keys.
 */
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Communication.Protocol.I2C.Commands
{
    public class MeasurementsRHT
    {
        /// <summary>
        /// The command to start a RH and Temp measurement.
        /// </summary>
        private static readonly byte[] _cmd = new byte[] { 0xe0, 0x00 };

        public static async System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyDictionary<MVCode, double>> ReadAsync(II2CProtocol i2c)
        {
            byte[] result = System.Array.Empty<byte>();
            try
            {
                // The command is written first and six bytes are read back; true and the indexes 2
                // and 5 are passed through to ReadAsync.
                result = await i2c.ReadAsync(_cmd, 6, true, new int[] { 2, 5 });
            }
            catch (System.Exception)
            {
                return new System.Collections.Generic.Dictionary<MVCode, double>() { { MVCode.Temperature_degC, double.NaN }, { MVCode.Rel_humidity, double.NaN } };
            }

            // Byte 0 is the high byte of a signed value in hundredths of a degree; for example,
            // 0xFF,0x38 gives -200, which is -2.00 °C.
            double temp = (double)System.BitConverter.ToInt16(new byte[] { result[1], result[0] }, 0) / 100;
            // Humidity ignores the low two bits of byte 4 and is scaled by 1/100.
            double humidity = ((double)((result[3] << 8) + (result[4] & 0xFC))) / 100;

            return new System.Collections.Generic.Dictionary<MVCode, double>() { { MVCode.Temperature_degC, temp }, { MVCode.Rel_humidity, humidity } };
        }
    }
}
