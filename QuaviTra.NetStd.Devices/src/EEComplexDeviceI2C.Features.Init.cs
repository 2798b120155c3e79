/*
 * Initializes one device feature at a time from data read over I2C and records it as done. Basic
 * has to run first: it builds the measurement value list that the calibration read and the timer
 * callback depend on. It may also sync the display, and it starts periodic measurement.
 * FactorySettings pulls in CustomerCalibration on demand. Features without a case return without
 * being marked initialized.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.I2C;
using Microsoft.Extensions.Logging;

namespace QuaviTra.NetStd.Devices
{
    internal partial class EEComplexDeviceI2C
    {
        protected override async Task InitFeatureAsync(DeviceFeature feature, IDeviceFeatureInitData data)
        {
            switch (feature)
            {
                case DeviceFeature.Basic:
                    // Each available code becomes one main measurement value. Its Id is the
                    // numeric class of the allowed unit, and the code's limit is passed through as
                    // the measurand limit.
                    _MeasurementValues = _i2cDevice.AvailableMVCodes.Select(x =>
                    {
                        return new MeasurementValue(new DataPointConfiguration
                        {
                            Id = (int)MVEnumerator.GetClass(x.allowedUnit),
                            Measurand = x.allowedUnit,
                            MainMeasurand = true,
                            MeasurandLimit = x.limit
                        });
                    }).ToList();

                    // The data points are pushed to the display, and the unit system is taken from
                    // it, only when display lines are available and the device has an LCD with
                    // range visualization.
                    if (IsFeatureAvailable(DeviceFeature.DisplayLines) && _i2cDevice is I2CAsicDeviceWithDisplay { LCD.SupportsRangeVisualization: true } displayDevice)
                    {
                        await displayDevice.LCD.UpdateDataPoints(_i2cDevice.I2c, _MeasurementValues.Select(x => x.DataPoint));
                        // here the unit is fixed when importing settings from device
                        this.UnitSystem = await displayDevice.LCD.GetUnitSystemAsync();
                        if (Logger.IsEnabled(LogLevel.Debug))
                        {
                            Logger.LogDebug("Set unit system to (read from display): {UnitSystem}", this.UnitSystem);
                        }
                    }

                    // Measurement starts here, before Basic is marked done at the end. Timer ticks
                    // that arrive in between are skipped by the timer callback's Basic check.
                    await this.StartMeasurement();

                    // CSV logging needs no work of its own and is marked done once measurement
                    // runs.
                    if (IsFeatureAvailable(DeviceFeature.CsvDataLogging))
                    {
                        SetFeatureInitDone(DeviceFeature.CsvDataLogging);
                    }

                    break;

                case DeviceFeature.CustomerCalibration:
                    // Reads calibration for the current data points. If Basic has not run yet, the
                    // list is still empty and the request is made with no data points.
                    IReadOnlyCollection<CalibrationData> calibration = await _i2cDevice.ReadCalibrationDataAsync(_MeasurementValues.Select(x => x.DataPoint));
                    _calibrationData = calibration;
                    break;

                case DeviceFeature.FactorySettings:
                    {
                        List<IFactoryResetItem> factoryResetItems = new();

                        // Calibration is initialized on demand so the reset items reflect device
                        // data. When the feature is unavailable, _calibrationData stays empty and
                        // no reset items are built.
                        if (IsFeatureAvailable(DeviceFeature.CustomerCalibration) && !IsFeatureInitialized(DeviceFeature.CustomerCalibration))
                        {
                            await InitFeatureAsync(DeviceFeature.CustomerCalibration, data);
                        }

                        // Builds one reset item per calibration entry, keyed by its data point.
                        foreach (CalibrationData calibrationData in _calibrationData)
                        {
                            var item = new CalibrationFactoryResetItem(calibrationData.DataPoint);

                            factoryResetItems.Add(item);
                        }

                        this.FactorySettings = factoryResetItems;
                    }
                    break;

                case DeviceFeature.AnalogOutputs:
                case DeviceFeature.DisplayLines:
                    {
                        // Both features only refresh the unit system from a range-capable display.
                        // Other devices are marked done with no change.
                        if (_i2cDevice is I2CAsicDeviceWithDisplay { LCD.SupportsRangeVisualization: true } lcdDevice)
                        {
                            // here the unit is fixed when importing settings from device
                            this.UnitSystem = await lcdDevice.LCD.GetUnitSystemAsync();
                            if (Logger.IsEnabled(LogLevel.Debug))
                            {
                                Logger.LogDebug("Set unit system to (read from display): {UnitSystem}", this.UnitSystem);
                            }
                        }

                        break;
                    }

                case DeviceFeature.MeasurementInterval:
                    // Needs no setup but is still marked done below.
                    break;

                default:
                    // Leaves the feature unmarked, unlike every other case.
                    return;
            }

            SetFeatureInitDone(feature);
        }
    }
}
