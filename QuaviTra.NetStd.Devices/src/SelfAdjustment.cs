/*
 * Reads and writes a device's self-adjustment offset and gain through configurable raw read and
 * write command bytes and memory addresses. SetCalibrationDataAsync sends one reference value
 * together with the current date. GetCalibrationDataAsync reads the offset, gain and optional
 * date, and wraps them in a CalibrationData linked back to this object. ResetCalibrationDataAsync
 * issues a reset command when the device supports it. The unit system chooses between the SI and
 * US measurand codes.
 */
using System;
using System.Threading.Tasks;

using QuaviTra.DataTypeConverter;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.NetStd.Devices
{
    internal class SelfAdjustment: ISelfAdjustment
    {
        /// <summary>
        /// Command bytes, addresses and measurand codes are fixed at construction through init
        /// setters and describe one device's layout.
        /// </summary>
        public byte CmdRead { init; get; }
        public byte CmdWrite { init; get; }
        public string FailureMessageResource { init; get; }
        public bool SupportsCmd63Reset { init; get; }
        public ushort AddressOffset { init; get; }
        public ushort AddressGain { init; get; }
        public ushort? AddressDate { init; get; }
        public MVCode MVCode { init; get; }
        public MVCode MVCodeUS { init; get; }
        public bool UseGlobalReset { init; get; }

        public async Task<CalibrationResult> SetCalibrationDataAsync(IEE31Protocol ee31,
                                                                    SIUSUnit? unitSystem,
                                                                    MeasValue reference)
        {
            // The reference must carry the measurand code of the chosen unit system, which is SI
            // when none is given.
            reference.EnsureMVCode(MVCodeSIUS(unitSystem ?? SIUSUnit.SI));
            DateTime now = DateTime.Now;
            // Payload layout: a 4-byte float reference in bytes 0 to 3, then day, month and the
            // year minus 2000.
            var bytes = new byte[7];
            ByteConverter.CopyToArray((float)reference.Value, bytes, 0);
            bytes[4] = (byte)now.Day;
            bytes[5] = (byte)now.Month;
            bytes[6] = (byte)(now.Year - 2000);
            var response = await ee31.SendCommandAsync(CmdWrite, bytes);
            // A NotAllowed code, or a default code whose data starts with byte 0x10, counts as
            // refusal and returns the localized failure text; every other response is reported as
            // success.
            if (response.Code == EECmdResultCode.NotAllowed ||
                ((response.Code == default(EECmdResultCode)) && (response.Data is [0x10, ..])))
            {
                return new CalibrationResult(false,
                                             Common.Globals.GetLocalizedString(FailureMessageResource));
            }

            return new CalibrationResult(true, string.Empty);
        }

        public async Task<CalibrationData> GetCalibrationDataAsync(IEE31Protocol ee31,
                                                                    SIUSUnit? unitSystem,
                                                                    IDataPointConfiguration dataPoint)
        {
            (bool ok, float? offset, float? gain, DateTime? timestamp) = await Read(ee31);

            MVCode mvc = MVCodeSIUS(unitSystem ?? SIUSUnit.SI);
            if (ok)
            {
                // Neutral coefficients (offset 0, gain 1) set HideInfo.
                return new CalibrationData([mvc], mvc, true)
                {
                    Offset = offset!.Value,
                    Gain = gain!.Value,
                    Timestamp = timestamp,
                    DataPoint = dataPoint,
                    HideInfo = (offset == 0.0f) && (gain == 1.0f),
                    SelfAdjustment = this,
                };
            }

            // If either coefficient could not be read, neutral values are returned with info
            // hidden, still linked to this self-adjustment so a later reset can use it.
            return new CalibrationData([mvc], mvc, true)
            {
                Offset = 0.0,
                Gain = 1.0,
                Timestamp = null,
                DataPoint = dataPoint,
                HideInfo = true,
                SelfAdjustment = this,
            };
        }

        public async Task<bool> ResetCalibrationDataAsync(IEE31Protocol ee31)
        {
            // Without reset support the device is left untouched and false is returned.
            if (!SupportsCmd63Reset)
            {
                return false;
            }

            // With UseGlobalReset, the code XX is sent instead of this adjustment's own measurand
            // code.
            var cmdParams = new CalibrationResetCmdParams(2,
                                                        (byte)(UseGlobalReset ? MVCode.XX : MVCode),
                                                        null);
            var result = await ee31.SendCommandAsync(cmdParams);

            return result.Code == EECmdResultCode.Success;
        }

        private MVCode MVCodeSIUS(SIUSUnit unitSystem)
            => unitSystem == SIUSUnit.US
                ? MVCodeUS
                : MVCode;

        private async Task<(bool result, float? offset, float? gain, DateTime? calibrationDate)> Read(IEE31Protocol ee31)
        {
            float? offset = null;
            float? gain = null;
            DateTime? calibrationDate = null;

            // Each coefficient needs a successful read with at least 4 data bytes; otherwise it
            // stays null and the whole read fails.
            var ptCode = await ReadAddress(ee31, AddressOffset);
            if ((ptCode.Code == EECmdResultCode.Success) && (ptCode.Data.Length >= 4))
            {
                offset = ByteConverter.ToFloat(ptCode.Data, 0, false);
            }

            var slopeCode = await ReadAddress(ee31, AddressGain);
            if ((slopeCode.Code == EECmdResultCode.Success) && (slopeCode.Data.Length >= 4))
            {
                gain = ByteConverter.ToFloat(slopeCode.Data, 0, false);
            }

            if (offset == null || gain == null)
            {
                return (false, offset, gain, calibrationDate);
            }

            // Neutral coefficients skip the date read, so their timestamp is always null.
            if ((offset == 0.0f) && (gain == 1.0f))
            {
                return (true, offset, gain, calibrationDate);
            }

            // The date is optional: a missing address, a failed read or out-of-range bytes leave
            // it null while the read still succeeds.
            if (AddressDate != null)
            {
                var calibrationDateCode = await ReadAddress(ee31, AddressDate.Value);
                if ((calibrationDateCode.Code == EECmdResultCode.Success) &&
                    (calibrationDateCode.Data.Length >= 3))
                {
                    // check if date is valid
                    if (((calibrationDateCode.Data[2] != 0) &&
                        (calibrationDateCode.Data[2] != 1) &&
                        (calibrationDateCode.Data[2] != 255)) &&
                        ((calibrationDateCode.Data[1] >= 1) &&
                        (calibrationDateCode.Data[1] <= 12)) &&
                        ((calibrationDateCode.Data[0] >= 1) &&
                        (calibrationDateCode.Data[0] <= 31)))
                    {
                        // Bytes are day, month and year minus 2000, in the order
                        // SetCalibrationDataAsync writes them; year bytes 0, 1 and 255 are
                        // rejected.
                        calibrationDate = new DateTime(calibrationDateCode.Data[2] + 2000,
                                                        calibrationDateCode.Data[1],
                                                        calibrationDateCode.Data[0]);
                    }
                }
            }

            return (true, offset, gain, calibrationDate);
        }

        /// <summary>
        /// The 16-bit address is sent low byte first, so 0x1234 becomes 0x34, 0x12.
        /// </summary>
        private async Task<IEECommandResult> ReadAddress(IEE31Protocol ee31, ushort address)
            => await ee31.SendCommandAsync(CmdRead,
                new[]
                {
                    (byte)(address & 0xFF),
                    (byte)((address >> 8) & 0xFF),
                });
    }
}
