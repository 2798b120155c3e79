/*
 * On each measurement timer tick, once Basic is initialized, reads all measurands from the device
 * in one call. Each reading is copied into the measurement value with the matching unit. A copy of
 * the readings goes to CSV logging together with the device name and serial.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using System.Diagnostics;

namespace QuaviTra.NetStd.Devices
{
    internal partial class EEComplexDeviceI2C
    {
        #region Private methods
        protected override async Task MeasurementTimerElapsedAsync()
        {
            if (IsFeatureInitialized(DeviceFeature.Basic))
            {
                Debug.WriteLine("Timer: Complex I2C MeasurementTimerElapsedAsync");
                var measurand = await _i2cDevice.ReadMeasurandsAsync();

                DateTime timestamp = DateTime.Now;

                foreach (MeasurementValue item in _MeasurementValues)
                {
                    // A unit missing from this read is set to NaN instead of keeping the previous
                    // value.
                    if (measurand.TryGetValue(item.Unit, out double value))
                    {
                        item.CurrentValue = value;
                    }
                    else
                    {
                        item.CurrentValue = double.NaN;
                    }

                }

                await _dataLogging.LogDataToCsv(measurand.ToDictionary(kvp=>kvp.Key, kvp=>kvp.Value), DeviceName, _i2cDevice.Serial);
            }
        }
        #endregion
    }
}
