/*
 * Holds one calibration's offset, gain, reference points, timestamp and target measurand code,
 * with display values computed as point times gain plus offset. Copying goes through the copy
 * constructor, which both Backup and Clone use; Backup keeps a single snapshot without nested
 * backups. The data-point constructor picks the calibration measurand from the data point's
 * measurand class. ResetSelfAdustment clears the coefficients only after the linked
 * self-adjustment has reset the device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices
{
    internal class CalibrationData: ICalibrationData, ICloneable
    {
        /// <summary>
        /// When set, both reference-point display values are null.
        /// </summary>
        private readonly bool _noLowerUpperPtUsed;

        public CalibrationData(IEnumerable<MVCode> availableMVCodes,
                                MVCode calibrationMVCode,
                                bool noLowerUpperPtUsed = false)
        {
            _noLowerUpperPtUsed = noLowerUpperPtUsed;
            AvailableMVCodes = availableMVCodes.ToArray();
            CalibrationMVCode = calibrationMVCode;
            // Starts neutral: offset 0, gain 1, both points 0 and no timestamp.
            Reset(0.0, 0.0);
        }

        public CalibrationData(IEnumerable<MVCode> availableMVCodes,
                                IDataPointConfiguration dp)
                : this(availableMVCodes, MVCode.U0)
        {
            // DataPoint must be assigned before the measurand is chosen, because
            // GetMVCodeForCalibration reads it; the chained constructor sets U0 first.
            DataPoint = dp;
            CalibrationMVCode = GetMVCodeForCalibration();
        }

        public CalibrationData(CalibrationData other)
        {
            // A backup is copied recursively, so the copy shares no backup object with its source.
            if (other.BackupData != null)
            {
                BackupData = new CalibrationData(other.BackupData);
            }

            _noLowerUpperPtUsed = other._noLowerUpperPtUsed;
            // The code list is copied into a new array, while DataPoint and SelfAdjustment stay
            // shared references.
            AvailableMVCodes = other.AvailableMVCodes.ToArray();
            CalibrationMVCode = other.CalibrationMVCode;
            Gain = other.Gain;
            LowerPt = other.LowerPt;
            DataPoint = other.DataPoint;
            Offset = other.Offset;
            Timestamp = other.Timestamp;
            UpperPt = other.UpperPt;
            OptionalWarningMessage = other.OptionalWarningMessage;
            HideInfo = other.HideInfo;
            SelfAdjustment = other.SelfAdjustment;
        }

        public IReadOnlyCollection<MVCode> AvailableMVCodes { get; }

        public CalibrationData BackupData { get; private set; }
        public ISelfAdjustment SelfAdjustment { init; get; }
        public MVCode CalibrationMVCode { get; }
        public IDataPointConfiguration DataPoint { get; set; }
        public double Gain { get; set; }
        public double LowerPt { get; set; }
        public double Offset { get; set; }
        public DateTime? Timestamp { get; set; }
        public double UpperPt { get; set; }

        /// <summary>
        /// Example: LowerPt 10, Gain 1.2 and Offset -1 give 11.
        /// </summary>
        public double? RefLowForDisplay
        => _noLowerUpperPtUsed
            ? null
            : (LowerPt * Gain) + Offset;
        public double? RefHighForDisplay
        => _noLowerUpperPtUsed
            ? null
            : (UpperPt * Gain) + Offset;

        public string OptionalWarningMessage { get; set; }
        public bool HideInfo { get; set; }

        /// <summary>
        /// The snapshot's own backup is cleared, so backups never nest more than one level.
        /// </summary>
        public void Backup()
            => BackupData = new CalibrationData(this)
            {
                BackupData = null,
            };

        public object Clone()
            => new CalibrationData(this);

        public void Reset(double lower,
                            double upper)
        {
            Offset = 0.0;
            Gain = 1.0;
            LowerPt = lower;
            UpperPt = upper;
            Timestamp = null;
        }

        /// <summary>
        /// Returns false with no change when no self-adjustment is linked or the device reset
        /// fails; LowerPt, UpperPt and the backup are always left as they are.
        /// </summary>
        public async Task<bool> ResetSelfAdustment(IEE31Protocol ee31)
        {
            if (SelfAdjustment != null)
            {
                if (await SelfAdjustment.ResetCalibrationDataAsync(ee31))
                {
                    Offset = 0.0;
                    Gain = 1.0;
                    Timestamp = null;
                    return true;
                }
            }

            return false;
        }

        private MVCode GetMVCodeForCalibration()
        {
            // Without a data point, or for a class not listed below, U0 is used.
            if (DataPoint != null)
            {
                var dpClass = DataPoint.Measurand.GetClass();
                switch (dpClass)
                {
                    case MVClass.RelHumidity:
                    case MVClass.OilTemperature:
                        return MVCode.U0;

                    case MVClass.AbsTemperature:
                        return MVCode.TU;

                    case MVClass.Temperature:
                        return MVCode.TA;

                    // Pressure classes prefer PU when it is among the available codes and fall
                    // back to PA; CO2 mixtures likewise fall back from CU to U0.
                    case MVClass.Pressure:
                    case MVClass.Pressure100kPa:
                        return AvailableMVCodes.Contains(MVCode.PU) ? MVCode.PU : MVCode.PA;

                    case MVClass.FlowRate:
                        return MVCode.QU;

                    case MVClass.WaterActivity:
                        return MVCode.HU;

                    case MVClass.CO2mixture:
                        return AvailableMVCodes.Contains(MVCode.CU) ? MVCode.CU : MVCode.U0;
                }
            }

            return MVCode.U0;
        }
    }
}
