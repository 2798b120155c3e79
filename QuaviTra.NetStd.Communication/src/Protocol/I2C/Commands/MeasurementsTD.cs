/*
 * Reads a dew point from the I2C device and returns it under a Celsius key and a Fahrenheit key.
 * Both methods send the same two-byte command and read six bytes. ReadAsync also passes true and
 * the indexes 2 and 5, while ReadSingleAsync passes false with no index list. Only bytes 0 and 1
 * are decoded, as a signed 16-bit value in hundredths of a degree Celsius, and MVConverter then
 * derives the Fahrenheit value. Any exception from the read returns NaN under both keys.
 */
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Communication.Protocol.I2C.Commands
{
    public class MeasurementsTD
    {
        /// <summary>
        /// The command to start a RH and Temp measurement.
        /// </summary>
        private static readonly byte[] _cmd = new byte[] { 0xe0, 0x16 };

        /// <summary>
        /// The command to start a dewpoint and Temp measurement.
        /// </summary>
        private static readonly byte[] _dewSinglecmd = new byte[] { 0xe0 };

        public static async System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyDictionary<MVCode, double>> ReadAsync(II2CProtocol i2c)
        {
            byte[] result = System.Array.Empty<byte>();
            try
            {
                result = await i2c.ReadAsync(_cmd, 6, true, new int[] { 2, 5 });
            }
            catch (System.Exception)
            {
                // The keys are the same as on success, so callers can look up both without
                // checking.
                return new System.Collections.Generic.Dictionary<MVCode, double>() { { MVCode.Dewpoint_temp_degC, double.NaN }, { MVCode.Dewpoint_temp_degF, double.NaN } };
            }

            // For example, bytes 0xFE,0x0C give -500, which is -5.00 °C; bytes 2 to 5 are not
            // used.
            double temp = (double)System.BitConverter.ToInt16(new byte[] { result[1], result[0] }, 0) / 100;
            double dewPoint = MVConverter.ConvertMeasurement(MVCode.Dewpoint_temp_degC, MVCode.Dewpoint_temp_degF, temp);

            return new System.Collections.Generic.Dictionary<MVCode, double>() { { MVCode.Dewpoint_temp_degC, temp }, { MVCode.Dewpoint_temp_degF, dewPoint } };
        }

        public static async System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyDictionary<MVCode, double>> ReadSingleAsync(II2CProtocol i2c)
        {
            byte[] result = System.Array.Empty<byte>();
            try
            {
                // No index list is passed here, unlike ReadAsync; the decoding that follows is the
                // same.
                result = await i2c.ReadAsync(_cmd, 6, false);
            }
            catch (System.Exception)
            {
                return new System.Collections.Generic.Dictionary<MVCode, double>() { { MVCode.Dewpoint_temp_degC, double.NaN }, { MVCode.Dewpoint_temp_degF, double.NaN } };
            }

            double temp = (double)System.BitConverter.ToInt16(new byte[] { result[1], result[0] }, 0) / 100;
            double dewPoint = MVConverter.ConvertMeasurement(MVCode.Dewpoint_temp_degC, MVCode.Dewpoint_temp_degF, temp);

            return new System.Collections.Generic.Dictionary<MVCode, double>() { { MVCode.Dewpoint_temp_degC, temp }, { MVCode.Dewpoint_temp_degF, dewPoint } };
        }
    }
}
