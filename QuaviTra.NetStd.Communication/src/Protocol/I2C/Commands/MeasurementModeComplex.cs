namespace QuaviTra.NetStd.Communication.Protocol.I2C.Commands
{
    /// <summary>
    /// With I2C, there are multiple ways of getting measurements. The normal way is to do a single shot measurement,
    /// the other is periodic measurements.  The difference is that with periodic measuements, you will always get back
    /// the last measurement taken.
    /// </summary>
    public class MeasurementModeComplex
    {
        private static readonly byte[] _cmdSettings = new byte[] { 0x72, 0xA7 };

        private static readonly byte _memAddressFrequencyRegister1 = 0x10;
        private static readonly byte _memAddressFrequencyRegister2 = 0x11;
        private static readonly byte _memAddressResoulutionRegister = 0x0F;

        /// <summary>
        /// Gets the frequency.
        /// </summary>
        /// <param name="i2c">The i2c.</param>
        /// <returns></returns>
        public static async System.Threading.Tasks.Task<Frequency> GetFrequencyAsync(II2CProtocol i2c)
        {
            byte[] result = await i2c.ReadAsync(_cmdSettings, _memAddressFrequencyRegister1, 1);
            byte[] bytesFromReg2 = await i2c.ReadAsync(_cmdSettings, _memAddressFrequencyRegister2, 1);

            // Registers 0x10 and 0x11 are combined little-endian, so 0x10 is the low byte; each
            // count is 0.05, so a raw 20 gives 1.0 and a raw 40 gives 2.0.
            double frequencyMultiplier = System.BitConverter.ToInt16(new byte[] { result[0], bytesFromReg2[0] }, 0) * 0.05;

            // Exact double comparison only matches these counts: 40, 20, 10, 5 and 2 steps of
            // 0.05. Any other raw value, or a product that is not exactly representable, maps to
            // Unknown.
            return frequencyMultiplier switch
            {
                var m when m == 2.0 => Frequency.Half,
                var m when m == 1.0 => Frequency.One,
                var m when m == 0.5 => Frequency.Two,
                var m when m == 0.25 => Frequency.Four,
                var m when m == 0.1 => Frequency.Ten,
                _ => Frequency.Unknown,
            };
        }

        /// <summary>
        /// Reads the shared resolution register and returns the temperature resolution first and
        /// the humidity resolution second.
        /// </summary>
        public static async System.Threading.Tasks.Task<(BitResoloution, BitResoloution)> GetResoloutionsAsync(II2CProtocol i2C)
        {
            byte[] result = await i2C.ReadAsync(_cmdSettings, _memAddressResoulutionRegister, 1);

            // The low three bits hold the temperature setting; everything from bit 3 up is treated
            // as the humidity setting, without further masking.
            byte firstFour = (byte)(result[0] & 0x07);
            // With a raw value of 0x1A the low part is 2 and the high part is 3.
            byte secondFour = (byte)(result[0] >> 3);

            return new(GetResoloutionFromByte(firstFour), GetResoloutionFromByte(secondFour));
        }

        /// <summary>
        /// registers for the device usually read the same as the sensor, but may also be different.
        /// to accommodate that, we are allowing you to pass in the functions on how you want them interpreted.
        /// if not passed in, it will use the defaults.
        /// </summary>
        /// <param name="i2C"></param>
        /// <param name="tempConverter"></param>
        /// <param name="humidConverter"></param>
        /// <returns></returns>
        public static async System.Threading.Tasks.Task<(BitResoloution, BitResoloution)> GetResoloutionsAsync(II2CProtocol i2C, System.Func<byte, BitResoloution>? tempConverter = null, System.Func<byte, BitResoloution>? humidConverter = null)
        {
            // Same register layout as the overload without converters; only the interpretation of
            // each field can be replaced.
            byte[] result = await i2C.ReadAsync(_cmdSettings, _memAddressResoulutionRegister, 1);

            byte firstFour = (byte)(result[0] & 0x07);
            byte secondFour = (byte)(result[0] >> 3);

            BitResoloution temperature;
            // A null converter falls back to the default mapping, which is the raw field plus one.
            if (tempConverter is not null) 
            {
                temperature = tempConverter(firstFour);
            }
            else
            {
                temperature = GetResoloutionFromByte(firstFour);
            }

            BitResoloution humidity;
            if(humidConverter is not null)
            {
                humidity = humidConverter(secondFour);
            }
            else
            {
                humidity = GetResoloutionFromByte(secondFour);
            }

            return new(temperature, humidity);
        }

        /// <summary>
        /// Gets the periodic measurement settings.
        /// </summary>
        /// <param name="i2c">The i2c.</param>
        /// <returns></returns>
        public static async System.Threading.Tasks.Task<(Frequency, BitResoloution, BitResoloution)> GetPeriodicMeasurementSettingsAsync(II2CProtocol i2c)
        {
            // Two separate bus reads are made, frequency first and then resolution, so the result
            // is not an atomic snapshot of the device.
            Frequency frequency = await GetFrequencyAsync(i2c);
            var result = await GetResoloutionsAsync(i2c);

            return new(frequency, result.Item1, result.Item2);
        }

        public static async System.Threading.Tasks.Task<(Frequency, BitResoloution, BitResoloution)> GetPeriodicMeasurementSettingsAsync(II2CProtocol i2c,
            System.Func<byte, BitResoloution>? tempConverter = null, System.Func<byte, BitResoloution>? humidConverter = null)
        {
            Frequency frequency = await GetFrequencyAsync(i2c);
            var result = await GetResoloutionsAsync(i2c, tempConverter, humidConverter);

            return new(frequency, result.Item1, result.Item2);
        }

        /// <summary>
        /// Sets the periodic measurement mode.
        /// </summary>
        /// <param name="i2c">The i2c.</param>
        /// <param name="frequency">The frequency.</param>
        /// <param name="resoloution_T">The resoloution t.</param>
        /// <param name="resoloution_RH">The resoloution rh.</param>
        public static async System.Threading.Tasks.Task SetPeriodicMeasurementModeAsync(II2CProtocol i2c, Frequency frequency, BitResoloution resoloution_T, BitResoloution resoloution_RH)
        {
            // Frequency is written before resolution; each write targets its own register.
            await SetPeriodicFrequency(i2c, frequency);
            await SetBitResoloutionAsync(i2c, resoloution_T, resoloution_RH);
        }

        /// <summary>
        /// Sets the periodic frequency.
        /// </summary>
        /// <param name="i2c">The i2c.</param>
        /// <param name="frequency">The frequency.</param>
        public static async System.Threading.Tasks.Task SetPeriodicFrequency(II2CProtocol i2c, Frequency frequency)
        {
            byte by = GetFrequencyByte(frequency);
            // Only register 0x10, the low byte, is written. The high byte at 0x11 is left
            // unchanged, and GetFrequencyAsync reads both bytes back.
            await i2c.WriteAsync(_cmdSettings, _memAddressFrequencyRegister1, new byte[] { by });
        }

        /// <summary>
        /// Sets the bit resoloution async.
        /// </summary>
        /// <param name="i2C">The i2 c.</param>
        /// <param name="resoloution_T">The resoloution t.</param>
        /// <param name="resoloution_RH">The resoloution rh.</param>
        public static async System.Threading.Tasks.Task SetBitResoloutionAsync(II2CProtocol i2C, BitResoloution resoloution_T, BitResoloution resoloution_RH)
        {
            // The humidity value is placed in bits 3 and above, and the temperature value in the
            // low three bits, matching how GetResoloutionsAsync splits the register. The local
            // names are swapped relative to their contents.
            byte resolationTempByte = GetResoloutionByte(resoloution_RH);
            byte resolationHumidByte = GetResoloutionByte(resoloution_T);
            int result = resolationTempByte << 3;

            result |= resolationHumidByte;

            await i2C.WriteAsync(_cmdSettings, _memAddressResoulutionRegister, new byte[] { (byte)result });
        }

        /// <summary>
        /// Gets the frequency byte.
        /// </summary>
        /// <param name="frequency">The frequency.</param>
        /// <returns></returns>
        private static byte GetFrequencyByte(Frequency frequency)
        {
            // Raw counts of 0.05 units: 20 gives a multiplier of 1.0. One, Unknown and any
            // unlisted value all fall back to 20.
            int result = 20;

            switch (frequency)
            {
                case Frequency.Half: result = 40; break;
                case Frequency.Two: result = 10; break;
                case Frequency.Four: result = 5; break;
                case Frequency.Ten: result = 2; break;
                default: result = 20; break;
            }

            return (byte)result;
        }

        /// <summary>
        /// Gets the resoloution byte.
        /// </summary>
        /// <param name="resoloution">The resoloution.</param>
        /// <returns></returns>
        private static byte GetResoloutionByte(BitResoloution resoloution)
        {
            // OneTwo and the enum value 1 both encode as 0. For every other value, the enum value
            // minus one is written, which is the inverse of GetResoloutionFromByte.
            if (resoloution == BitResoloution.OneTwo)
            {
                return 0;
            }

            return (byte)((short)resoloution - 1);
        }

        private static BitResoloution GetResoloutionFromByte(byte result)
        {
            // Adds one to the raw field; a raw 0 therefore reads back as enum value 1, which need
            // not be OneTwo.
            return (BitResoloution)(short)(result + 1);
        }

    }
}
