/*
 * Represents one sensor chip on an I2C bus and serves device queries by sending protocol commands
 * over the stored II2CProtocol: reading and writing measurements, measurand limits, calibration,
 * the measurement interval and the run state. Calculated measurands (dew point) have no channel of
 * their own. BaseMeasurand maps them to the native measurand they inherit from in
 * AvailableMVCodes, and values are converted on the way in and out. Calibration, interval and
 * limit writes are followed by a SoftReset so the chip applies them. The feature set starts with
 * three base features and gains the analog output features when the identifier lists outputs.
 */
#nullable enable
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Logging;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.Protocol.I2C;
using QuaviTra.NetStd.Communication.Protocol.I2C.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.I2C.Features.Heating;
using QuaviTra.NetStd.Devices.I2C.Features.MeasurementMode;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.I2C
{
    internal class I2CAsicDeviceBase : II2CAsicDevice
    {
        private readonly DeviceIdentifier _deviceIdentifier;
        private readonly AsicID _id;

        /// <summary>
        /// Protected and mutable so derived classes can extend it. AvailableFeatures hands out this
        /// same instance, so changes made through the property alter the device's features.
        /// </summary>
        protected HashSet<DeviceFeature> _availableFeatures = new HashSet<DeviceFeature>
        {
            DeviceFeature.Basic,
            DeviceFeature.ImportExport,
            DeviceFeature.CsvDataLogging
        };

        /// <summary>
        /// Static and named after the base class, so every instance, including derived ones, logs
        /// under the same category.
        /// </summary>
        protected static readonly ILogger Logger = LogManager.GetLogger(nameof(I2CAsicDeviceBase));

        /// <summary>
        /// Constructor used for derived classes.
        /// </summary>
        public I2CAsicDeviceBase(AsicID id, II2CProtocol i2c, string i2cUniqueID, DeviceIdentifier device)
        {
            _id = id;
            I2c = i2c;
            I2cUniqueID = i2cUniqueID;
            _deviceIdentifier = device;

            // The analog features are added only when the identifier lists at least one output.
            // ReadAnalogOutputsAsync walks that same list.
            if (device.Outputs.Any())
            {
                _availableFeatures.Add(DeviceFeature.AnalogOutputs);
                _availableFeatures.Add(DeviceFeature.AnalogOutputInformation);
            }
        }

        public virtual HashSet<DeviceFeature> AvailableFeatures
        {
            get { return _availableFeatures; }
        }

        /// <summary>
        /// Get the <see cref="DeviceIdentifier"/> of the device.
        /// </summary>
        public DeviceIdentifier DeviceIdentifier
        {
            get { return _deviceIdentifier; }
        }

        /// <summary>
        /// Get the <see cref="II2CProtocol"/> associated with the device.
        /// </summary>
        public II2CProtocol I2c
        {
            get;
        }

        public string I2cUniqueID
        {
            get;
        }

        public string ModelText
        {
            // Falls back to the ASIC type's name when the identifier carries no model text.
            get { return _deviceIdentifier.ModelText ?? _id.Type.ToString(); }
        }

        /// <summary>
        /// Get the serial number of the device.
        /// </summary>
        public string Serial
        {
            get { return _id.Serial; }
        }

        /// <summary>
        /// Available MVCodes for measurands.
        /// </summary>
        public virtual IReadOnlyCollection<(MVCode allowedUnit, Limit<double> limit, MVCode? Inherited)> AvailableMVCodes
        {
            get
            {
                // A new array is built on each access. An entry whose Inherited is null is a
                // native measurand. Dew point names Temperature as its base, so it is read and
                // limited through the temperature channel. BaseMeasurand uses Single on this list,
                // so every measurand must appear exactly once.
                return new[]
                {
                    (Measurand: MVCode.RelativeHumidity, Limit: new Limit<double>(0, 100), Inherited: (MVCode?)null),
                    (Measurand: MVCode.Temperature, Limit: new Limit<double>(-40, 85), Inherited: (MVCode?)null),
                    (Measurand: MVCode.DewPointTemperature, Limit: new Limit<double>(-40, 185), Inherited: MVCode.Temperature)
                };
            }
        }

        /// <inheritdoc />
        public IConstantCurrentHeatingFeature ConstantCurrentHeating
        {
            // These features are never put in the feature set, and getting any of them throws
            // NotSupportedException.
            get { throw new NotSupportedException(); }
        }

        /// <inheritdoc />
        public IMeasurementModeComplexFeature MeasurementModeComplex
        {
            get { throw new NotSupportedException(); }
        }

        /// <inheritdoc />
        public IMeasurementModeFeature MeasurementMode
        {
            get { throw new NotSupportedException(); }
        }

        public string? GetCustomDeviceName()
        {
            if (_deviceIdentifier.Model == null)
            {
                return null;
            }

            // The three branches cover every combination of IsAnalogue and IsCurrent. A model "M"
            // on a digital device becomes "M " followed by the localized digital suffix.
            if (_deviceIdentifier.IsAnalogue && _deviceIdentifier.IsCurrent)
            {
                return $"{_deviceIdentifier.Model} {AppResources.Asic_AnalogueCurrent}";
            }
            else if (_deviceIdentifier.IsAnalogue && !_deviceIdentifier.IsCurrent)
            {
                return $"{_deviceIdentifier.Model} {AppResources.Asic_AnalogueVoltage}";
            }
            else if (!_deviceIdentifier.IsAnalogue)
            {
                return $"{_deviceIdentifier.Model} {AppResources.Asic_Digital}";
            }

            return null;
        }

        /// <summary>
        /// Read the analog outputs of this device.
        /// </summary>
        /// <returns>A list of analog output mode and ranges.</returns>
        public async Task<IReadOnlyCollection<IAnalogOutputConfiguration>> ReadAnalogOutputsAsync(IEnumerable<IDataPointConfiguration> dataPoints, SIUSUnit unitSystemHint)
        {
            var outputConfig = new List<AnalogOutputConfiguration>();

            // The IsEnabled guard skips building the log arguments when debug logging is off.
            if (Logger.IsEnabled(LogLevel.Debug))
            {
                Logger.LogDebug("ReadAnalogOutputsAsync(unitSystemHint: {UnitSystem})", unitSystemHint);
            }

            int outputIndex = 0;
            foreach (var output in _deviceIdentifier.Outputs)
            {
                // Output number is the output's position in the identifier's output list, whether
                // or not earlier outputs received a configuration.
                int nr = outputIndex++;
                // Keeps only the data points whose measurand class matches this output. An output
                // with no match adds no entry, so the result can be shorter than Outputs and its
                // numbers can skip.
                var datapoints = dataPoints.Where(x => MVEnumerator.GetClass(x.Measurand) == output.MeasurandClass).ToList();
                if (datapoints.Count != 0)
                {
                    IDataPointConfiguration selectedDp = datapoints.First();

                    // If the first match is not in the hinted unit system, the first match that is
                    // in it is chosen instead. When none is, the first match stays selected.
                    if (selectedDp.Measurand.GetUnitSystem() != unitSystemHint)
                    {
                        IDataPointConfiguration? unitDp = datapoints.Where(x => x.Measurand.GetUnitSystem() == unitSystemHint).FirstOrDefault();
                        selectedDp = unitDp ?? selectedDp;
                    }

                    // Reads the chip's limit once per configured output. For a calculated
                    // measurand the limit comes back converted to that measurand's units. A base
                    // measurand without a limit channel yields the full float range.
                    var limit = await ReadMeasurandLimitAsync(selectedDp.Measurand);

                    // Descriptions are numbered from one, so output index 0 is shown as 1. The
                    // physical range comes from the identifier and is marked read-only.
                    outputConfig.Add(new AnalogOutputConfiguration((byte)nr)
                    {
                        AnalogOutMax = output.PhysRangeMax,
                        AnalogOutMin = output.PhysRangeMin,
                        AnalogOutMinMaxReadOnly = true,
                        Description = Globals.GetLocalizedString("analogOut_Description", null, nr + 1),
                        AvailableDataPoints = datapoints,
                        SelectedDataPoint = selectedDp,
                        ShareMode = true,
                        SupportsChangeMode = false,
                        SupportsErrorIndication = false,
                        SupportsConstValueOutput = false,
                        MeasurementRangeMin = limit.Lower,
                        MeasurementRangeMax = limit.Upper,
                        Mode = output.Mode == OutputMode.Voltage ? AnalogOutputMode.Voltage : AnalogOutputMode.Current,
                        ErrorIndication = false,
                        ErrorIndicationValue = 0
                    });
                }
            }

            return outputConfig;
        }

        /// <summary>
        /// Reads the calibration data.
        /// </summary>
        /// <returns></returns>
        public async Task<IReadOnlyCollection<CalibrationData>> ReadCalibrationDataAsync(IEnumerable<IDataPointConfiguration> dataPoints)
        {
            // The chip returns offset (Item1) and gain (Item2) keyed by measurand. Entries with no
            // matching data point are dropped.
            var calibrationDatas = await CalibrationDataRHT.ReadAsync(I2c);

            var calib = new List<CalibrationData>();

            foreach (var data in calibrationDatas)
            {
                // SingleOrDefault throws if two data points share the same measurand.
                var dataPoint = dataPoints.SingleOrDefault(x => x.Measurand == data.Key);
                if (dataPoint != null)
                {
                    var c = new CalibrationData(new[] { data.Key }, data.Key, false)
                    {
                        DataPoint = dataPoint,
                        Offset = data.Value.Item1,
                        Gain = data.Value.Item2
                    };
                    calib.Add(c);
                }
            }

            return calib;
        }

        /// <summary>
        /// Set <see cref="AsicID.DeviceState"/> to <see cref="DeviceState.Idle"/>.
        /// </summary>
        public async Task SetIdle()
        {
            await Break.WriteAsync(I2c);
        }

        /// <summary>
        /// Set <see cref="AsicID.DeviceState"/> to <see cref="DeviceState.PeriodicMeasurement"/>.
        /// </summary>
        public async Task SetPeriodicMeasurement()
        {
            await StartPeriodicMeasurement.WriteAsync(I2c);
        }

        /// <summary>
        /// Writes the calibration data to the sensor.
        /// </summary>
        public async Task<bool> WriteCalibrationDataAsync(CalibrationData data)
        {
            // Calibration for a calculated measurand is written to its base channel. A SoftReset
            // follows only when the write succeeds; on failure the method returns false without
            // resetting.
            var measurand = BaseMeasurand(data.DataPoint.Measurand);
            if (await CalibrationDataRHT.WriteAsync(I2c, measurand, data.Offset, data.Gain))
            {
                await SoftReset.WriteAsync(I2c);
                return true;
            }

            return false;
        }

        public virtual async Task<IReadOnlyDictionary<MVCode, double>> ReadMeasurandsAsync()
        {
            // A single I2C read supplies every native value. For each AvailableMVCodes entry whose
            // base was measured, a derived value is added by converting the base reading; for
            // example, a Temperature reading produces the DewPointTemperature entry. Add throws if
            // the chip already reported the derived key.
            var m = await MeasurementsRHT.ReadAsync(I2c);
            var measured = m.ToDictionary(x => x.Key, x => x.Value);
            foreach (var (Measurand, Limit, Inherited) in AvailableMVCodes.Where(x => x.Inherited != null && m.ContainsKey(x.Inherited.Value)))
            {
                measured.Add(Measurand, Inherited!.Value.ConvertMeasurement(Measurand, m[Inherited.Value]));
            }

            return measured;
        }

        public virtual async Task<double> ReadMeasurandAsync(MVCode measurand)
        {
            var measuredValues = await MeasurementsRHT.ReadAsync(I2c);
            // BaseMeasurand throws for a measurand missing from AvailableMVCodes before any lookup
            // happens. ArgumentException is raised only when the chip did not report the base.
            var baseMeasurand = BaseMeasurand(measurand);
            if (!measuredValues.TryGetValue(baseMeasurand, out double value))
            {
                throw new ArgumentException($"No such measurand: {baseMeasurand}");
            }

            if (baseMeasurand != measurand)
            {
                return baseMeasurand.ConvertMeasurement(measurand, value);
            }

            return value;
        }

        public async Task<IMeasurementInterval> ReadMeasurementIntervalAsync()
        {
            var interval = await MeasurementInterval.ReadAsync(I2c);
            // Wraps the raw interval read from the chip in the I2C interval type.
            return new MeasurementIntervalI2C { Value = interval };
        }

        public async Task WriteMeasurementIntervalAsync(IMeasurementInterval measurementInterval)
        {
            await MeasurementInterval.WriteAsync(I2c, measurementInterval.Value);
            // The new interval takes effect only after the soft reset that follows the write.
            await SoftReset.WriteAsync(I2c);
        }

        /// <summary>
        /// Writes the Limit for the sensor measurement.
        /// </summary>
        public virtual async Task WriteMeasurandLimitAsync(MVCode measurand, float lower, float upper)
        {
            var baseMeasurand = BaseMeasurand(measurand);

            if (Logger.IsEnabled(LogLevel.Debug))
            {
                Logger.LogDebug("WriteMeasurandLimitAsync(measurand: {Measurand}, lower: {Lower}, upper: {Upper}), baseMeasurand: {BaseMeasurand}", measurand, lower, upper, baseMeasurand);
            }

            if (baseMeasurand != measurand) // Calculated?
            {
                // This is the reverse of the conversion in ReadMeasurandLimitAsync: limits given
                // in the calculated measurand's units are turned into base units before being
                // written. The results are cast to float.
                lower = (float)measurand.ConvertMeasurement(baseMeasurand, lower);
                upper = (float)measurand.ConvertMeasurement(baseMeasurand, upper);

                if (Logger.IsEnabled(LogLevel.Debug))
                {
                    Logger.LogDebug("Converted to {Measurand}: {Lower} - {Upper}", baseMeasurand, lower, upper);
                }
            }

            // Only the Temperature and RelativeHumidity base measurands have limit commands. Any
            // other base writes nothing, yet the soft reset below still runs.
            switch (baseMeasurand)
            {
                case MVCode.Temperature:
                    await LimitT.WriteAsync(I2c, lower, upper);
                    break;

                case MVCode.RelativeHumidity:
                    await LimitRH.WriteAsync(I2c, lower, upper);
                    break;
            }

            await SoftReset.WriteAsync(I2c); // Apply settings
        }

        /// <summary>
        /// Get the native measurand a calculated measurand is based on.
        /// E.g. <see cref="MVCode.DewPointTemperature"/> is based on <see cref="MVCode.Temperature"/>.
        /// </summary>
        protected MVCode BaseMeasurand(MVCode calculated)
        {
            // Returns Inherited when it is set, otherwise the measurand itself.
            // DewPointTemperature gives Temperature, and RelativeHumidity gives RelativeHumidity.
            // Single throws unless exactly one entry matches.
            return AvailableMVCodes
                .Single(x => x.allowedUnit == calculated)
                .Inherited.GetValueOrDefault(calculated);
        }

        /// <summary>
        /// Read the measurand limit.
        /// </summary>
        /// <param name="measurand">The measurand to read.</param>
        private async Task<Limit<float>> ReadMeasurandLimitAsync(MVCode measurand)
        {
            MVCode baseMeasurand = BaseMeasurand(measurand);
            float lower, upper;

            switch (baseMeasurand)
            {
                case MVCode.Temperature:
                    (lower, upper) = await LimitT.ReadAsync(I2c);
                    break;

                case MVCode.RelativeHumidity:
                    (lower, upper) = await LimitRH.ReadAsync(I2c);
                    break;

                default:
                    // Without a limit channel the full float range is returned at once, with no
                    // conversion or logging.
                    return new Limit<float>(float.MinValue, float.MaxValue);
            }

            if (Logger.IsEnabled(LogLevel.Debug))
            {
                Logger.LogDebug("ReadMeasurandLimitAsync(measurand: {Measurand}): {LimitLower} - {LimitUpper}, baseMeasurand: {BaseMeasurand}", measurand, lower, upper, baseMeasurand);
            }

            if (baseMeasurand != measurand) // Calculated?
            {
                // Converted limits are rounded to one decimal place. Native limits are returned
                // exactly as read.
                lower = (float)Math.Round(baseMeasurand.ConvertMeasurement(measurand, lower), 1);
                upper = (float)Math.Round(baseMeasurand.ConvertMeasurement(measurand, upper), 1);
            }

            if (Logger.IsEnabled(LogLevel.Debug))
            {
                Logger.LogDebug("Converted to {Measurand}: {Lower} - {Upper}", measurand, lower, upper);
            }

            return new Limit<float>(lower, upper);
        }
    }
}
