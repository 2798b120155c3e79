/*
 * Internal contract for an I2C ASIC device on top of II2CDevice: it lists available measurand
 * codes and features, holds heating and measurement-mode feature objects, reads measurands, analog
 * outputs, calibration data and measurement interval, writes calibration, interval and measurand
 * limits, and switches between idle and periodic measurement.
 */
namespace QuaviTra.NetStd.Devices.I2C
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using QuaviTra.Measurement;
    using QuaviTra.NetStd.Devices.Common;
    using QuaviTra.NetStd.Devices.Features;
    using QuaviTra.NetStd.Devices.Features.Outputs;
    using QuaviTra.NetStd.Devices.I2C.Features.Heating;
    using QuaviTra.NetStd.Devices.I2C.Features.MeasurementMode;

    internal interface II2CAsicDevice : II2CDevice
    {
        /// <summary>
        /// Return a list with all available MV for the device.
        /// Additionally an MV value in brackets is returned, if there is an additional fixed unit available (e.g. T[°C]).
        /// </summary>
        IReadOnlyCollection<(MVCode allowedUnit, Limit<double> limit, MVCode? Inherited)> AvailableMVCodes { get; }

        HashSet<DeviceFeature> AvailableFeatures { get; }

        IConstantCurrentHeatingFeature ConstantCurrentHeating { get; }

        /// <summary>
        /// The type is qualified through Communication because its I2C commands namespace isn't
        /// imported in this file.
        /// </summary>
        Communication.Protocol.I2C.Commands.DeviceIdentifier DeviceIdentifier { get; }

        IMeasurementModeComplexFeature MeasurementModeComplex { get; }

        IMeasurementModeFeature MeasurementMode { get; }

        string GetCustomDeviceName();

        Task<IReadOnlyCollection<IAnalogOutputConfiguration>> ReadAnalogOutputsAsync(IEnumerable<IDataPointConfiguration> dataPoints, SIUSUnit unitSystemHint);

        Task<IReadOnlyCollection<CalibrationData>> ReadCalibrationDataAsync(IEnumerable<IDataPointConfiguration> dataPoints);

        /// <summary>
        /// Reads every measurand at once, keyed by MVCode; ReadMeasurandAsync reads one.
        /// </summary>
        Task<IReadOnlyDictionary<MVCode, double>> ReadMeasurandsAsync();

        Task<double> ReadMeasurandAsync(MVCode measurand);

        Task<IMeasurementInterval> ReadMeasurementIntervalAsync();

        Task SetIdle();

        Task SetPeriodicMeasurement();

        /// <summary>
        /// Returns a bool, while the other write methods return a plain Task.
        /// </summary>
        Task<bool> WriteCalibrationDataAsync(CalibrationData data);

        Task WriteMeasurementIntervalAsync(IMeasurementInterval measurementInterval);

        /// <summary>
        /// Limits go in as float, although AvailableMVCodes reports them as Limit&lt;double&gt;.
        /// </summary>
        Task WriteMeasurandLimitAsync(MVCode measurand, float lower, float upper);
    }
}
