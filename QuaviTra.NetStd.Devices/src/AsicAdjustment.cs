/*
 * Reads and writes a sensor's linear offset and gain as polynomial coefficients over the EE31
 * protocol, and computes new coefficients from reference points. InitCalibrationAsync or
 * ResetCalibrationAsync fill the remembered old offset and gain. SetPointAsync then builds on
 * those values, either for a single-point offset correction or for a two-point adjustment. In the
 * two-point case, point 1 is stored in instance fields and a later point completes the
 * calculation. Every read and write addresses the polynomial chosen by CalibrationMeasurand plus
 * fixed sensor, polynomial and order numbers, so CalibrationMeasurand must be set before any call.
 */
using System.Threading.Tasks;

using QuaviTra.Measurement;
using System;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices
{
    internal class AsicAdjustment
    {
        /// <summary>
        /// Fixed sensor, polynomial and order numbers sent with every coefficient read and write.
        /// </summary>
        private readonly int _cmdSensorNr = 1;
        private readonly int _cmdPolynomNr = 2;
        private readonly int _cmdOrderNr = 1;
        /// <summary>
        /// Coefficients on the device as last read or written by Init or Reset; SetPointAsync
        /// derives new values relative to them but never updates them itself.
        /// </summary>
        private double _offsetOld;
        private double _gainOld = 1.0;
        /// <summary>
        /// Reading and reference captured at adjustment point 1, kept until a later point completes
        /// the two-point calculation.
        /// </summary>
        private double _firstPointValue;
        private double _firstPointReference;

        public MVCode CalibrationMeasurand { init; get; }

        public async Task<CalibrationData> GetCalibrationDataAsync(IEE31Protocol ee31,
                                                                IDataPointConfiguration dataPoint)
        {
            (bool result, float offset, float gain) = await ReadCalibrationDataAsync(ee31);
            // A failed read yields null rather than neutral coefficients.
            if (!result)
            {
                return null;
            }

            var calData = new CalibrationData(new[] { CalibrationMeasurand },
                                                CalibrationMeasurand, true)
            {
                Offset = offset,
                Gain = gain,
                DataPoint = dataPoint,
            };
            return calData;
        }

        public async Task InitCalibrationAsync(IEE31Protocol ee31)
        {
            (bool result, float offset, float gain) = await ReadCalibrationDataAsync(ee31);
            // The read result is not checked here, so a failed read stores the neutral values 0
            // and 1 returned by ReadCalibrationDataAsync.
            _offsetOld = offset;
            _gainOld = gain;
        }

        public async Task ResetCalibrationAsync(IEE31Protocol ee31)
        {
            _offsetOld = 0.0;
            _gainOld = 1.0;
            await WriteCalibrationDataAsync(ee31, (float)_offsetOld, (float)_gainOld);
        }

        public async Task<(double offsetNew, double gainNew)> SetPointAsync(IEE31Protocol ee31,
                                                                            CalibrationType calibrationType,
                                                                            double referenceValue,
                                                                            double currentValue,
                                                                            int currentPoint)
        {
            double referenceValueCorrected = referenceValue;
            double currentValueCorrected = currentValue;
            double gainNew = _gainOld;
            double offsetNew = _offsetOld;

            if (calibrationType == CalibrationType.DefaultOffset)
            {
                // Example: reference 25.0, reading 24.6 and old offset 0.1 give a new offset of
                // 0.5; the gain is written back unchanged.
                offsetNew = referenceValueCorrected - currentValueCorrected + _offsetOld;
                await WriteCalibrationDataAsync(ee31, (float)offsetNew, (float)_gainOld);
            }
            else if (calibrationType == CalibrationType.Adjustment)
            {
                // Any point number other than 1 completes the adjustment using the stored first
                // point.
                if (currentPoint == 1)
                {
                    _firstPointValue = currentValueCorrected;
                    _firstPointReference = referenceValueCorrected;
                }
                else
                {
                    double value1 = _firstPointValue;
                    double ref1 = _firstPointReference;
                    // Equal readings would divide by zero, so in that case the old offset and gain
                    // are written back unchanged.
                    if (value1 != currentValueCorrected)
                    {
                        // The algebra treats readings as raw times old gain plus old offset.
                        // Example with old offset 0 and gain 1: point 1 reads 10 for reference 11
                        // and point 2 reads 20 for reference 23. That gives gain 12 / 10 = 1.2 and
                        // offset 11 - 10 * 1.2 = -1, which maps raw 10 back to 11.
                        gainNew = ((referenceValueCorrected - ref1) / (currentValueCorrected - value1)) *
                                    _gainOld;
                        offsetNew = ref1 - (((value1 - _offsetOld) * gainNew) / _gainOld);
                    }

                    await WriteCalibrationDataAsync(ee31, (float)offsetNew, (float)gainNew);
                }
            }
            else
            {
                // Only DefaultOffset and Adjustment are handled; any other type throws before
                // anything is written.
                throw new NotImplementedException($"Calibration type {calibrationType} not implemented!");
            }

            // At adjustment point 1 nothing is written, and the old offset and gain are returned.
            return (offsetNew, gainNew);
        }

        private async Task WriteCalibrationDataAsync(IEE31Protocol ee31,
                                                        float offset,
                                                        float gain)
        {
            // Sends offset then gain as the coefficient array; the result goes through
            // ThrowOnFailure instead of being returned, so callers get no status value.
            var cmdParams = new SetPolyCoefficientsCmdParams(_cmdSensorNr,
                                                            (int)CalibrationMeasurand,
                                                            _cmdPolynomNr,
                                                            _cmdOrderNr,
                                                            [offset, gain]);
            (await ee31.SendCommandAsync(cmdParams)).ThrowOnFailure();
        }

        private async Task<(bool result, float offset, float gain)> ReadCalibrationDataAsync(IEE31Protocol ee31)
        {
            var cmdParams = new GetPolyCoefficientsCmdParams(_cmdSensorNr,
                                                            (int)CalibrationMeasurand,
                                                            _cmdPolynomNr);
            var result = await ee31.SendCommandAsync(cmdParams);

            // Coefficient 0 is the offset and coefficient 1 the gain, matching the write order; on
            // failure the neutral values 0 and 1 are returned.
            return result.Code == EECmdResultCode.Success
                ? (true, result.Coeff[0], result.Coeff[1])
                : (false, 0f, 1f);
        }
    }
}
