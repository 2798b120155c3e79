/*
 * Writes customer calibration to the I2C device while measurement is paused. The timers are
 * stopped and the device is set idle first. Periodic measurement and the timers are resumed
 * afterwards.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Logging;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.I2C;
using QuaviTra.NetStd.Devices.I2C.Features;
using Microsoft.Extensions.Logging;
using System;

namespace QuaviTra.NetStd.Devices
{
    internal partial class EEComplexDeviceI2C
    {
        #region Private methods

        /// <summary>
        /// Returns success with an empty message when the device reports a good write. Otherwise it
        /// returns failure with the localized I2C calibration failure text.
        /// </summary>
        private async Task<CalibrationResult> SetCalibrationDataAsync(CalibrationData calibrationDataClass)
        {
            try
            {
                await StopMeasurement();

                bool result = await _i2cDevice.WriteCalibrationDataAsync(calibrationDataClass);

                string message = string.Empty;
                if (!result)
                {
                    message = AppResources.Calibration_I2C_Failure;
                }

                return new CalibrationResult(result, message);
            }
            finally
            {
                // Runs even when stopping or writing throws, so the device is put back into
                // periodic measurement before the exception propagates.
                await StartMeasurement();
            }
        }

        private async Task StopMeasurement()
        {
            // Timers are stopped before the device goes idle, and StartMeasurement reverses this
            // order.
            StopTimers();

            await _i2cDevice.SetIdle();
        }

        private async Task StartMeasurement()
        {
            await _i2cDevice.SetPeriodicMeasurement();

            StartTimers();
        }

        #endregion
    }
}
