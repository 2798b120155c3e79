/*
 * Reads and writes gain and offset calibration for relative humidity and temperature, each stored
 * as a signed 16-bit register in the block reached with one two-byte command. Gains are scaled by
 * 2^13 and offsets by 100, so raw 8192 reads as gain 1.0 and raw -150 as offset -1.5. Writing
 * reverses the scaling.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuaviTra.DataTypeConverter;
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Communication.Protocol.I2C.Commands
{
    public class CalibrationDataRHT : CommandBase
    {
        private static readonly byte[] _cmd = { 0x71, 0x54 };
        private static readonly byte _memAddrGainRH = 0x20;
        private static readonly byte _memAddrOffsetRH = 0x22;
        private static readonly byte _memAddrGainT = 0x1C;
        private static readonly byte _memAddrOffsetT = 0x1E;
        private static readonly double _factorOffset = 100d;
        private static readonly double _factorGain = Math.Pow(2, 13);

        /// <summary>
        /// Performs four separate reads in the order RH gain, RH offset, T gain, T offset, and the
        /// returned tuples list offset first, then gain. A failed read ends the whole call with its
        /// exception.
        /// </summary>
        public static async Task<IReadOnlyDictionary<MVCode, (double offset, double gain)>> ReadAsync(II2CProtocol i2c)
        {
            Dictionary<MVCode, (double offset, double gain)> dict = new Dictionary<MVCode, (double offset, double gain)>();

            // RH
            {
                var gain = await Read2BytesWithDivisor(i2c, _cmd, _memAddrGainRH, _factorGain);
                var offs = await Read2BytesWithDivisor(i2c, _cmd, _memAddrOffsetRH, _factorOffset);
                dict.Add(MVCode.RH, (offs, gain));
            }

            // T
            {
                var gain = await Read2BytesWithDivisor(i2c, _cmd, _memAddrGainT, _factorGain);
                var offs = await Read2BytesWithDivisor(i2c, _cmd, _memAddrOffsetT, _factorOffset);
                dict.Add(MVCode.T, (offs, gain));
            }

            return dict;
        }

        public static async Task<bool> WriteAsync(II2CProtocol i2c,
            MVCode measurand,
            double offset,
            double gain)
        {
            byte[] cmd;
            byte addrGain;
            byte addrOffset;

            // Only RH and T have registers; any other measurand throws ArgumentException before
            // anything is written.
            switch (measurand)
            {
                case MVCode.RH:
                    {
                        cmd = _cmd;
                        addrGain = _memAddrGainRH;
                        addrOffset = _memAddrOffsetRH;
                        break;
                    }

                case MVCode.T:
                    {
                        cmd = _cmd;
                        addrGain = _memAddrGainT;
                        addrOffset = _memAddrOffsetT;
                        break;
                    }

                default:
                    {
                        throw new ArgumentException($"Unsupported measurand {measurand}");
                    }
            }

            // The casts drop any fraction toward zero, so gain 1.00005 gives 8192.4 and is stored
            // as 8192. A gain that truncates to 0, or either value outside the signed 16-bit
            // range, makes the method return false without writing.
            var gainValue = (int)(gain * _factorGain);
            var offsetValue = (int)(offset * _factorOffset);

            if (gainValue < short.MinValue ||
                gainValue > short.MaxValue ||
                gainValue == 0 ||
                offsetValue < short.MinValue ||
                offsetValue > short.MaxValue)
            {
                return false;
            }

            // Gain is written before offset, each followed by the write pause. If the offset write
            // throws, the new gain stays stored.
            await Write2Bytes(i2c, cmd, addrGain, (short)gainValue);
            await NVMWriteDelay();
            await Write2Bytes(i2c, cmd, addrOffset, (short)offsetValue);
            await NVMWriteDelay();

            return true;
        }
    }
}
