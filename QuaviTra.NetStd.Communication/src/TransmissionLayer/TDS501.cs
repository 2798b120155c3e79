/*
 * Emulates a TDS501 device on top of the EE355 emulation by supplying canned command replies. The
 * reset reply and the NAK for command 0x5F are fixed. The humidity calibration offset/gain and
 * date replies live in static properties that start with defaults. CustomValueHandling decodes the
 * bytes in EEPROMValues and rebuilds those two replies, so it must run after those values are
 * filled. Because the properties are static, the rebuilt replies apply to every TDS501 instance.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QuaviTra.NetStd.Communication.TransmissionLayer
{
    internal class TDS501 : EE355, IEmulationEEPROMValues
    {
        #region overridden properties
        public override IEECmdConverters? CmdConverters => null;
        
        public override string DeviceName => "TDS501";

        public override string ModelText => "TDS501";
        #endregion

        #region IEmulatedDevice
        public override IReadOnlyCollection<EmulationCommand> EmulatedCommands
        {
            // A new collection is built on each read, so it picks up the calibration replies most
            // recently stored by CustomValueHandling.
            get => [
                    EmulationCommand.Create(
                        new ResetCmdParams(),
                        [0, .. BitConverter.GetBytes((ushort)1)]),
                    EmulationCommand.Create(
                        new GenericEmulationCommand(0x5F),
                        EE31NAKError.Command_Unsupported),
                    CalibrationOffsetGainRH,
                    CalibrationDateRH
                    ];
        }
        #endregion
        #region IEmulationEEPROMValues
        /// <summary>
        /// All three entries start with empty byte arrays and need real bytes before
        /// CustomValueHandling is called.
        /// </summary>
        public EmulationEEPROM EEPROMValues { get; } = new()
        {
            OffsetData = new(437, []),
            GainData = new(433, []),
            DateData = new(475, []),
        };

        public void CustomValueHandling()
        {
            // ToSingle needs at least four bytes in each value, so an empty array makes this
            // throw.
            var offset = BitConverter.ToSingle(EEPROMValues.OffsetData.Value);
            var gain = BitConverter.ToSingle(EEPROMValues.GainData.Value);
            // Date bytes are day, month and the year minus 2000, so {15, 3, 22} gives 15 March
            // 2022; an invalid day or month makes the constructor throw.
            DateTime date = new DateTime(
                2000 + EEPROMValues.DateData.Value[2],
                EEPROMValues.DateData.Value[1],
                EEPROMValues.DateData.Value[0]);

            CalibrationOffsetGainRH = EmulationCommand.Create(
                new GetCalibrationOffsetGainCmdParams(MVCode.Humidity),
                PayloadForOffsetGainRH(offset, gain));

            CalibrationDateRH = EmulationCommand.Create(
                new GetCalibrationDateCmdParams(MVCode.Humidity),
                PayloadForDateRH(date));
        }
        #endregion

        /// <summary>
        /// The reply is 16 bytes: offset, gain, then two NaN floats, each in BitConverter's machine
        /// byte order.
        /// </summary>
        private static byte[] PayloadForOffsetGainRH(float offset, float gain)
        {
            List<byte> retVal = new();
            retVal.AddRange(BitConverter.GetBytes(offset));
            retVal.AddRange(BitConverter.GetBytes(gain));
            retVal.AddRange(BitConverter.GetBytes(float.NaN));
            retVal.AddRange(BitConverter.GetBytes(float.NaN));
            return retVal.ToArray();
        }

        private static byte[] PayloadForDateRH(DateTime date)
        {
            // Only years 2000 to 2255 fit in the year byte; the default date 1 Jan 2001 encodes as
            // {1, 1, 1}.
            return new byte[] { (byte)date.Day, (byte)date.Month, (byte)(date.Year - 2000) };
        }

        private static EmulationCommand CalibrationOffsetGainRH { get; set; } = EmulationCommand.Create(
                new GetCalibrationOffsetGainCmdParams(MVCode.Humidity),
                PayloadForOffsetGainRH(0.0f, 1.0f));

        private static EmulationCommand CalibrationDateRH { get; set; } = EmulationCommand.Create(
                new GetCalibrationDateCmdParams(MVCode.Humidity),
                PayloadForDateRH(new DateTime(2001, 1, 1)));
    }
}
