/*
 * Reads and sets how often and how repeatably the device measures. Reading queries single-byte
 * registers under one command prefix, none CRC-checked: two for the interval and one holding the
 * repeatability bits. Writing sends one two-byte command picked from a fixed table of the fifteen
 * frequency and repeatability combinations, and Unknown values are never written.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Communication.Protocol.I2C.Commands
{
    public class MeasurementMode
    {
        static readonly (Frequency, Repeatability, byte[])[] _writeCmds =
        {
            (Frequency.Half, Repeatability.High, new byte[]{0x20, 0x32}),
            (Frequency.Half, Repeatability.Medium, new byte[]{0x20, 0x24}),
            (Frequency.Half, Repeatability.Low, new byte[]{0x20, 0x2F}),
            (Frequency.One, Repeatability.High, new byte[]{0x21, 0x30}),
            (Frequency.One, Repeatability.Medium, new byte[]{0x21, 0x26}),
            (Frequency.One, Repeatability.Low, new byte[]{0x21, 0x2D}),
            (Frequency.Two, Repeatability.High, new byte[]{0x22, 0x36}),
            (Frequency.Two, Repeatability.Medium, new byte[]{0x22, 0x20}),
            (Frequency.Two, Repeatability.Low, new byte[]{0x22, 0x2B}),
            (Frequency.Four, Repeatability.High, new byte[]{0x23, 0x34}),
            (Frequency.Four, Repeatability.Medium, new byte[]{0x23, 0x22}),
            (Frequency.Four, Repeatability.Low, new byte[]{0x23, 0x29}),
            (Frequency.Ten, Repeatability.High, new byte[]{0x27, 0x37}),
            (Frequency.Ten, Repeatability.Medium, new byte[]{0x27, 0x21}),
            (Frequency.Ten, Repeatability.Low, new byte[]{0x27, 0x2A})
        };

        private MeasurementMode(Frequency mps,
            Repeatability repeatability)
        {
            Frequency = mps;
            Repeatability = repeatability;
        }

        public Frequency Frequency { get; }
        public Repeatability Repeatability { get; }

        /// <summary>
        /// Issues three reads in order: interval low byte, interval high byte, then the
        /// repeatability byte.
        /// </summary>
        public static async Task<MeasurementMode> ReadAsync(II2CProtocol i2c)
        {
            Frequency freq = await GetFrequency(i2c);
            Repeatability res = await GetResolution(i2c);

            return new MeasurementMode(freq, res);
        }

        /// <summary>
        /// Passes the whole repeatability byte, unshifted, to the converter. With a null converter,
        /// the enum value 3 is used.
        /// </summary>
        public static async Task<MeasurementMode> ReadAsync(II2CProtocol i2c, Func<byte, Repeatability> converter)
        {
            Frequency freq = await GetFrequency(i2c);

            byte[] cmdBytes = new byte[] { 0x72, 0xA7, 0x0F };
            byte[] bytes = await i2c.ReadAsync(cmdBytes, 1, false);
            Repeatability resolution = (Repeatability)((int?)converter?.Invoke(bytes.First()) ?? 3);

            return new MeasurementMode(freq, resolution);
        }

        public static async Task WriteAsync(II2CProtocol i2c, Frequency frequency, Repeatability repeatability)
        {
            if (frequency == Frequency.Unknown || repeatability == Repeatability.Unknown)
            { return; }

            // Single throws InvalidOperationException if the pair has no table entry.
            var dataToWrite = _writeCmds.Single(x => x.Item1 == frequency &&
                x.Item2 == repeatability).Item3;

            await i2c.WriteAsync(dataToWrite);
        }

        private static async Task<Frequency> GetFrequency(II2CProtocol i2c)
        {
            byte[] _freqLowCmd = new byte[] { 0x72, 0xA7, 0x10 };
            byte[] _freqHighCmd = new byte[] { 0x72, 0xA7, 0x11 };

            byte[] freqLowByte = await i2c.ReadAsync(_freqLowCmd, 1, false);
            byte[] freqHighByte = await i2c.ReadAsync(_freqHighCmd, 1, false);
            // BitConverter follows host byte order, so on a little-endian host the first read byte
            // is the low byte.
            var freqValue = BitConverter.ToInt16(new byte[] { freqLowByte[0], freqHighByte[0] }, 0);

            // The scaled value is matched exactly and maps inversely to the frequency names: raw
            // 40 gives 2.0 and Half, and raw 2 gives 0.1 and Ten. Raw values other than 2, 5, 10,
            // 20 and 40 give Unknown.
            var freq = freqValue * 0.05;
            return freq switch
            {
                2 => Frequency.Half,
                1 => Frequency.One,
                0.5 => Frequency.Two,
                0.25 => Frequency.Four,
                0.1 => Frequency.Ten,
                _ => Frequency.Unknown,
            };
        }

        private static async Task<Repeatability> GetResolution(II2CProtocol i2c)
        {
            byte[] _resolutionCmd = new byte[] { 0x72, 0xA7, 0x0F };
            byte[] resolutionByte = await i2c.ReadAsync(_resolutionCmd, 1, false);
            // The low three bits are discarded, so 0x28 >> 3 = 5 gives High and 0x18 >> 3 = 3
            // gives Medium.
            byte res = (byte)(resolutionByte.First() >> 3);

            return res switch
            {
                0x02 => Repeatability.Low,
                0x03 => Repeatability.Medium,
                0x05 => Repeatability.High,
                _ => Repeatability.Unknown,
            };
        }
    }
}
