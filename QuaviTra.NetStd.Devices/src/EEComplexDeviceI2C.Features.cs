/*
 * Implements the device interface for a sensor chip reached over I2C by forwarding to the wrapped
 * `_i2cDevice`. Every write to the chip (calibration, factory reset, analog output limits, display
 * settings, measurement interval) runs with periodic measurement paused through `StopMeasurement`
 * and `StartMeasurement`, and a finally block restarts it. Customer calibration is a two-step
 * protocol: `CustomerCalibrationInitAsync` backs up an entry and loads the chip's current values,
 * then `CustomerCalibrationSetPointAsync` computes new offset and gain from that backup. Writes
 * that touch output limits or the display invalidate both cached features. Members the chip does
 * not support throw `NotImplementedException` or return an empty collection, an empty string or
 * null.
 */
using QuaviTra.Downloader.DeviceFirmware;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Features.EventLog;
using QuaviTra.NetStd.Devices.Features.Histograms;
using QuaviTra.NetStd.Devices.Features.MultiPointCalibration;
using QuaviTra.NetStd.Devices.Features.ProcessParameters;
using QuaviTra.NetStd.Devices.Features.VolFlowCrossSection;
using QuaviTra.NetStd.Devices.I2C;
using QuaviTra.NetStd.Devices.I2C.Features.Heating;
using QuaviTra.NetStd.Devices.I2C.Features.MeasurementMode;
using QuaviTra.NetStd.Devices.MCP2221.Features.MeasurementModes;
using QuaviTra.NetStd.Devices.MCP2221.Features.SensorSettings;
using QuaviTra.NetStd.Devices.Omniport.Features;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using QuaviTra.NetStd.Devices.Ethernet.Features.Probes;
using QuaviTra.NetStd.Devices.Ethernet.Features.Transmitters;
using QuaviTra.NetStd.Devices.Ethernet.Features.ConnectedDevices;
using Microsoft.Extensions.Logging;

namespace QuaviTra.NetStd.Devices
{
    internal partial class EEComplexDeviceI2C
    {
        #region IDevice

        /// <summary>
        /// Filled when the FactorySettings feature is initialised, with one reset item per
        /// calibration entry. It stays null until then, because it has no initialiser.
        /// </summary>
        public IReadOnlyCollection<IFactoryResetItem> FactorySettings { get; private set; }

        public ushort HWCode => throw new NotImplementedException();

        public bool IsBootloader => false;

        public bool ProbeListUpdateEnabled { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public IProbeSimulation ProbeSimulationSettings => throw new NotImplementedException();

        /// <summary>
        /// Returns null rather than false, so this property gives no on/off state for this device.
        /// </summary>
        public bool? SensorDiscoveryOn => null;

        /// <summary>
        /// Returns an empty array, never null, so callers can enumerate it without a null check.
        /// </summary>
        public IReadOnlyCollection<ILabeledValue> SerialNumberSlaves => Array.Empty<ILabeledValue>();

        public bool? SoftwareConfigJumperEnabled => null;

        /// <summary>
        /// Reads through to the wrapped device on every access, so nothing is cached here.
        /// </summary>
        public string UniqueID => _i2cDevice.I2cUniqueID;
        public bool IsNetwork => false;

        #endregion

        #region Feature-Properties

        public IConstantCurrentHeatingFeature ConstantCurrentHeating => _i2cDevice.ConstantCurrentHeating;
        /// <summary>
        /// Unlike the neighbouring feature properties, this one checks availability before
        /// returning the wrapped object.
        /// </summary>
        public IMeasurementModeFeature MeasurementMode
        {
            get
            {
                // Checks the wrapped device's feature set directly rather than going through
                // `IsFeatureAvailable`, and raises a plain `Exception` rather than
                // `NotSupportedException`.
                if (!_i2cDevice.AvailableFeatures.Contains(DeviceFeature.I2CChangeMeasurementMode))
                {
                    throw new Exception($"Feature: {DeviceFeature.I2CChangeMeasurementMode} is not availalbe!");
                }

                return _i2cDevice.MeasurementMode;
            }
        }

        /// <summary>
        /// The null-conditional operator gives null when `_i2cDevice` is null, whereas
        /// `ConstantCurrentHeating` above dereferences it directly.
        /// </summary>
        public IMeasurementModeComplexFeature MeasurementModeComplex => _i2cDevice?.MeasurementModeComplex;
        public IMeasurementModesFeature Mcp2221MeasurementModes => throw new NotImplementedException();

        public ISensorSettingsFeature Mcp2221SensorSettings => throw new NotImplementedException();

        public IBaseStationProbesFeature BaseStationProbes => throw new NotImplementedException();

        public IBaseStationTransmittersFeature BaseStationTransmitters => throw new NotImplementedException();

        public IBaseStationConnectedDevicesFeature BaseStationConnectedDevices => throw new NotImplementedException();

        #endregion

        /// <summary>
        /// The base class takes feature availability from the same set object the wrapped chip
        /// exposes. Any change to that set is therefore seen by both.
        /// </summary>
        protected override HashSet<DeviceFeature> AvailableFeatures => _i2cDevice.AvailableFeatures;

        #region Public Methods and Operators

        /// <summary>
        /// Resets one calibration item to the identity correction (offset 0, gain 1) and writes it
        /// to the chip. Reset items of any other type are accepted and do nothing.
        /// </summary>
        public async Task ApplyFactorySettingsAsync(IFactoryResetItem factoryResetItem)
        {
            ThrowIfInitializing();

            if (!IsFeatureAvailable(DeviceFeature.FactorySettings))
            {
                throw new NotSupportedException($"Feature {DeviceFeature.FactorySettings} not supported!");
            }

            // Reset items of any other type fall through, and the method completes without error
            // or any write.
            if (factoryResetItem is CalibrationFactoryResetItem calibReset)
            {
                // SingleOrDefault throws if two calibration entries share the measurand, so there
                // must be at most one entry per measurand. No match raises ArgumentException.
                CalibrationData calib = _calibrationData.SingleOrDefault(x => x.DataPoint?.Measurand == calibReset.CalibrationDataPoint.Measurand)
                                        ?? throw new ArgumentException($"Unsupported reset item ({calibReset.CalibrationDataPoint.Measurand})", nameof(factoryResetItem));

                calib.Offset = 0;
                calib.Gain = 1;

                // The write goes through `SetCalibrationDataAsync`, so measurement is paused and
                // restarted around it. Its result is not used here.
                await SetCalibrationDataAsync(calib);
            }
        }

        /// <summary>
        /// Authentication is not supported on this device, and the call throws at once instead of
        /// returning a faulted task.
        /// </summary>
        public Task AuthenticateAsync(AuthLevel authLevel, string authPwd)
        {
            throw new NotImplementedException();
        }

        public Task ChangeAuthAsync(AuthLevel authLevel, string authPwdOld, string authPwdNew)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Starts a customer calibration by backing up the current values and then loading the
        /// values the chip holds now. CustomerCalibrationSetPointAsync later computes against that
        /// backup.
        /// </summary>
        public async Task CustomerCalibrationInitAsync(CalibrationType calibrationType, ICalibrationData calibrationData)
        {
            ThrowIfInitializing();

            if (!IsFeatureAvailable(DeviceFeature.CustomerCalibration))
            {
                throw new NotSupportedException($"Feature {DeviceFeature.CustomerCalibration} not supported!");
            }

            // Entries are matched by data point Id here but by measurand in
            // ApplyFactorySettingsAsync. Both keys must therefore stay unique per entry.
            CalibrationData calib = _calibrationData.FirstOrDefault(x => x.DataPoint?.Id == calibrationData.DataPoint.Id)
                                    ?? throw new ArgumentException($"Unsupported measurand {calibrationData.DataPoint.Measurand}", nameof(calibrationData));

            // The backup must come before the read below, because the read overwrites Offset and
            // Gain on this same entry.
            calib.Backup();

            // Only this one data point is read. The collection expression builds a one-element
            // list for the call.
            IReadOnlyCollection<CalibrationData> dataPoints = await _i2cDevice.ReadCalibrationDataAsync([calibrationData.DataPoint]);

            // `First()` throws `InvalidOperationException` if the chip returns no entry, leaving
            // the backup taken but Offset and Gain unchanged. The entry now holds the chip's
            // values, while the backup keeps the earlier ones.
            calib.Offset = dataPoints.First().Offset;
            calib.Gain = dataPoints.First().Gain;
        }

        /// <summary>
        /// `calibrationPointType` is never read in the method body, which is why the suppression is
        /// there.
        /// </summary>
        [SuppressMessage("Style", "IDE0060:remove unused parameter", Justification = "Not used by I2C devices")]
        public async Task<CalibrationResult> CustomerCalibrationSetPointAsync(CalibrationType calibrationType, ICalibrationData calibrationData, double referenceValue, int currentPoint = 1, CalibrationPointType calibrationPointType = CalibrationPointType.Auto)
        {
            ThrowIfInitializing();

            if (!IsFeatureAvailable(DeviceFeature.CustomerCalibration))
            {
                throw new NotSupportedException($"Feature {DeviceFeature.CustomerCalibration} not supported!");
            }

            // This live reading is taken before anything is written, so it reflects the
            // calibration currently on the chip.
            var currentValue = await _i2cDevice.ReadMeasurandAsync(calibrationData.DataPoint.Measurand);
            // The `as` cast yields null for any other implementation, and the next line then
            // throws `NullReferenceException`. The backup read here belongs to the object passed
            // in, while `CustomerCalibrationInitAsync` backs up the entry it finds in
            // `_calibrationData`. The caller must therefore pass that same instance to both calls.
            var calibrationDataClass = calibrationData as CalibrationData;
            double defaultOffset = calibrationDataClass.BackupData.Offset;
            double defaultGain = calibrationDataClass.BackupData.Gain;
            // These renames fix the meaning used below: `measurementValue` is the reference the
            // user supplies, and `displayedValue` is what the chip reports now.
            double measurementValue = referenceValue;
            double displayedValue = currentValue;

            if (calibrationType == CalibrationType.DefaultOffset)
            {
                // The previous offset is kept so that a failed write can restore it.
                double prevOffset = calibrationDataClass.Offset; //backup for reset

                // Shifts the offset so the reading matches the reference. Example: reference 21.0,
                // reading 20.4, backup offset 0.1 gives an offset of 0.7.
                calibrationDataClass.Offset = measurementValue - displayedValue + defaultOffset;

                var result = await this.SetCalibrationDataAsync(calibrationDataClass);
                // A failed result is still returned with its message after the rollback, so the
                // caller sees the failure. No exception is raised here.
                if (!result.Ok)
                {
                    calibrationDataClass.Offset = prevOffset;
                }

                return result;
            }

            // Two-point calibration runs over two calls. Point 1 only stores the pair (reading,
            // reference), and a later call computes gain and offset from both pairs.
            if (calibrationType == CalibrationType.Adjustment)
            {
                // Only the value 1 selects the first point. Any other value, including 0 or 3, is
                // treated as the second point.
                if (currentPoint == 1)
                {
                    // LowerPt holds the raw reading and UpperPt the reference value, not a low and
                    // a high point.
                    calibrationDataClass.LowerPt = displayedValue;
                    calibrationDataClass.UpperPt = measurementValue;
                    return new CalibrationResult(true, string.Empty);
                }

                // These are the values stored by the first-point call. If no first-point call was
                // made on this object, they are whatever `LowerPt` and `UpperPt` held before.
                double lower = calibrationDataClass.LowerPt;
                double upper = calibrationDataClass.UpperPt;

                // Both values are kept so that a failed write can restore the pair together.
                double prevGain = calibrationDataClass.Gain; //backup for reset
                double prevOffset = calibrationDataClass.Offset; //backup for reset

                // If both readings are equal the slope would divide by zero. Gain and offset then
                // stay unchanged, but the values are still written.
                if (!(lower == displayedValue))
                {
                    // Example: point 1 is reading 10 with reference 11, point 2 is reading 30 with
                    // reference 32, backup gain 1 and backup offset 0. Gain = (32 - 11) / (30 -
                    // 10) = 1.05, and Offset = 11 - 10 * 1.05 = 0.5.
                    calibrationDataClass.Gain = (measurementValue - upper) / (displayedValue - lower) * defaultGain;
                    // The gain computed on the previous line is divided again by the backup gain.
                    // If the backup gain is 0, both lines divide by zero in double arithmetic and
                    // yield infinity or NaN instead of throwing. With backup gain 1 and backup
                    // offset 0, this reduces to reference 1 minus reading 1 times gain.
                    calibrationDataClass.Offset = upper - (lower - defaultOffset) * calibrationDataClass.Gain / defaultGain;
                }

                // When the two readings are equal, this still writes, but it sends the unchanged
                // gain and offset.
                var result = await this.SetCalibrationDataAsync(calibrationDataClass);
                // On a failed write the in-memory values roll back, so this object keeps matching
                // what is on the chip.
                if (!result.Ok)
                {
                    calibrationDataClass.Gain = prevGain;
                    calibrationDataClass.Offset = prevOffset;
                }

                // Both a success and a failure result are returned as-is. Only the in-memory
                // rollback above differs.
                return result;
            }

               // Reached for any type other than `DefaultOffset` and `Adjustment`. Nothing has
               // been written by this point.
               throw new NotImplementedException($"Calibration type {calibrationType} not implemented!");
        }

        /// <summary>
        /// Delegates to the base overload and passes this device as the source of the settings.
        /// </summary>
        public async Task<string> ExportConfigurationAsync(string settingsFile, bool overwrite)
        {
            return await ExportConfigurationAsync(settingsFile, overwrite, this);
        }

        /// <summary>
        /// `UnitSystem` is whatever was last set, either from the display in `InitFeatureAsync` or
        /// from an output in `SetAnalogOutputsAsync`.
        /// </summary>
        public async Task<IReadOnlyCollection<IAnalogOutputConfiguration>> GetAnalogOutputsAsync()
        {
            // The values are read for the data points created during Basic initialisation, so
            // Basic must have run first.
            return await _i2cDevice.ReadAnalogOutputsAsync(_MeasurementValues.Select(x => x.DataPoint), UnitSystem);
        }

        public Task<IAutomaticReCovery> GetARCParameterAsync()
        {
            throw new NotImplementedException();
        }

        public Task<ICondensationGuard> GetCondensationGuardParameterAsync()
        {
            throw new NotImplementedException();
        }

        public Task<IAutoZero> GetAutoZeroAsync()
        {
            throw new NotImplementedException();
        }

        public Task<IAutoAdjustment2> GetAutoAdjustment2Async()
        {
            throw new NotImplementedException();
        }
        public Task<IAutoAdjustmentBehavior> GetAutoAdjustmentBehaviorAsync()
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Returns a completed task holding null instead of throwing, so a caller that reads all
        /// settings gets no BACnet block rather than an exception.
        /// </summary>
        public Task<IBACnetProperties> GetBACnetAsync()
        {
            return Task.FromResult<IBACnetProperties>(null);
        }

        public async Task<IReadOnlyCollection<ICalibrationInfo>> GetCalibrationInfoAsync()
        {
            // The array is wrapped in an already-completed task, so the await finishes at once and
            // the caller receives an empty collection.
            return await Task.FromResult(Array.Empty<ICalibrationInfo>());
        }

        /// <summary>
        /// Like `GetBACnetAsync`, this returns null in a completed task rather than throwing.
        /// </summary>
        public Task<ICommunicationMode> GetCommunicationModeAsync()
        {
            return Task.FromResult<ICommunicationMode>(null);
        }

        public Task<IVolFlowCrossSection> GetCrossSectionAsync()
        {
            throw new NotImplementedException();
        }

        public ICustomerInterfaceSettings GetCustomerInterfaceSettings()
        {
            throw new NotImplementedException();
        }

        public Task<ICustomModbusMap> GetCustomModbusMapAsync()
        {
            throw new NotImplementedException();
        }

        public async Task<IReadOnlyCollection<IDeviceError>> GetDeviceErrorsAsync()
        {
            return await Task.FromResult(Array.Empty<IDeviceError>());
        }
        /// <summary>
        /// Returns null, so no custom label is given for any feature list.
        /// </summary>
        public string? GetFeatureCustomLabel(IEnumerable<DeviceFeature> viewRequiredFeatures)
        {
            return null;
        }

        public Task<IEventLog> GetEventLogAsync(Action<int>? progressUpdate)
        {
            throw new NotImplementedException();
        }

        public Task<IDifferentialPressureApplications> GetDifferentialPressureApplicationSettingsAsync()
        {
            throw new NotImplementedException();
        }

        public async Task<(IDisplaySettings displaySettings, IReadOnlyCollection<IDisplayWindowLine> displayedLines)> GetDisplaySettingsAsync()
        {
            // Periodic measurement is paused while reading, and the finally block restarts it even
            // when the read throws.
            if (_i2cDevice is II2CAsicDeviceWithDisplay displayDevice)
            {
                try
                {
                    await this.StopMeasurement();

                    // The data points come from `_MeasurementValues`, which the Basic
                    // initialisation builds.
                    return await displayDevice.ReadDisplaySettingsAsync(_MeasurementValues.Select(x => x.DataPoint));
                }
                finally
                {
                    await this.StartMeasurement();
                }
            }
            else
            {
                // Devices without a display are rejected before measurement is stopped, so nothing
                // is paused.
                throw new NotSupportedException($"Feature {DeviceFeature.DisplayLines} not supported!");
            }
        }

        public Task<IEthernetSettings> GetEthernetSettingsAsync()
        {
            throw new NotImplementedException();
        }

        public Task<IGasLibrary> GetGasLibraryAsync()
        {
            throw new NotImplementedException();
        }

        public Task<IReadOnlyCollection<IHeatingMode>> GetHeatingModesAsync()
        {
            throw new NotImplementedException();
        }

        public Task<IHistogramFeature> GetHistogramsAsync()
        {
            throw new NotImplementedException();
        }

        public Task<ILogDataDownload> GetLogDataInfoAsync()
        {
            throw new NotImplementedException();
        }

        public Task<ILowFlowCutOff> GetLowFlowCutOffAsync()
        {
            throw new NotImplementedException();
        }

        public Task<ILowHumidityOperation> GetLowHumidityOperationAsync()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Because this method is `async`, the exception is stored in the returned task and
        /// surfaces only when the task is awaited. The non-async members here throw at the call
        /// itself.
        /// </summary>
        public async Task<IHumidityNoiseReduction> GetHumidityNoiseReductionAsync()
        {
            throw new NotImplementedException();
        }

        public Task<IAveraging> GetMeasurementAveragingAsync()
        {
            throw new NotImplementedException();
        }

        public async Task<IReadOnlyCollection<IMeasurementInterval>> GetMeasurementIntervalsAsync()
        {
            // The single interval is read without pausing measurement, unlike the matching write.
            IMeasurementInterval interval = await _i2cDevice.ReadMeasurementIntervalAsync();
            // The chip has exactly one interval. SetMeasurementIntervalsAsync relies on this and
            // uses Single() on the collection it receives.
            return new[] { interval };
        }

        public Task<IMediumCorrection> GetMediumCorrectionAsync()
        {
            throw new NotImplementedException();
        }

        public Task<IMeasurementRange> GetMeasurementRangeAsync()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The requested feature is ignored, so every calibration feature gets the same full list
        /// of measurement values.
        /// </summary>
        public IReadOnlyCollection<IMeasurementValue> GetMeasurementValuesForCalibration(DeviceFeature calibrationFeature)
        {
            return this.MeasurementValues;
        }

        public Task<IModbusMap> GetModbusMapValuesAsync()
        {
            throw new NotImplementedException();
        }

        public Task<IMultiPointCalibration> GetMultiPointCalibrationAsync()
        {
            throw new NotImplementedException();
        }

        public Task<T> GetOmniportFeatureAsync<T>() where T : OmniportFeature
        {
            throw new NotImplementedException();
        }

        public Task<IOpticalStatusIndication> GetOpticalStatusIndicationAsync()
        {
            throw new NotImplementedException();
        }

        public Task<IOutputSimulation> GetOutputSimulationAsync()
        {
            throw new NotImplementedException();
        }

        public Task<IPressureCompensation> GetPressureCompensationAsync()
        {
            throw new NotImplementedException();
        }

        public Task<(IProbeSettings, IReadOnlyCollection<IProbeConfiguration>)> GetProbesAsync()
        {
            throw new NotImplementedException();
        }

        public Task<bool> GetProbeModbusPropertiesAsync(IProbeConfiguration probe, bool checkCommunicationOnly)
        {
            throw new NotImplementedException();
        }

        public Task<IStatusInformation> GetProbeStatusInformationAsync(IProbeConfiguration probe)
        {
            throw new NotImplementedException();
        }

        public Task<IWaterContentParamsAB> GetProbeWaterContentParamsAsync(IProbeConfiguration probe)
        {
            throw new NotImplementedException();
        }

        public Task<IReadOnlyCollection<IRelayOutputConfiguration>> GetRelayOutputsAsync()
        {
            // Returns an empty list, and `SetRelayOutputsAsync` accepts any list and does nothing.
            // Relay settings therefore round-trip without error.
            return Task.FromResult((IReadOnlyCollection<IRelayOutputConfiguration>)Array.Empty<IRelayOutputConfiguration>());
        }

        public Task<IMeasurementInterval> GetResponseTimeAsync()
        {
            throw new NotImplementedException();
        }

        public Task<ISensingElement> GetSensingElementSettingsAsync()
        {
            throw new NotImplementedException();
        }

        public Task<ISensingElementExchangeCounter> GetSensingElementExchangeCounterAsync()
        {
            throw new NotImplementedException();
        }

        public Task<IRefTempAndPressureValue> GetStandardRefValuesAsync()
        {
            throw new NotImplementedException();
        }

        public Task<IStatusInformation> GetStatusInformationAsync()
        {
            throw new NotImplementedException();
        }

        public Task<string> GetUserTextAsync()
        {
            // Reading gives an empty string, but `SetUserTextAsync` throws, so the user text can
            // be read yet never written.
            return Task.FromResult(string.Empty);
        }

        public Task<IWaterContentParamsAB> GetWaterContentParamsAsync()
        {
            throw new NotImplementedException();
        }

        public Task<IWorkingPressure> GetWorkingPressureAsync()
        {
            throw new NotImplementedException();
        }

        public async Task<string> ImportConfigurationAsync(string settingsFile)
        {
            // Passes this device as the target, with null for the third argument of the base
            // overload.
            return await ImportConfigurationAsync(settingsFile, this, null);
        }

        public bool IsProbeFeatureAvailable(IProbeConfiguration probe, DeviceFeature feature)
        {
            throw new NotImplementedException();
        }

        public Task ReadLogDataAsync(string destination, DateTime? fromUTC, DateTime? toUTC, ushort stepWidth, MVCode[] mvCodes, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public async Task SetAnalogOutputsAsync(IReadOnlyCollection<IAnalogOutputConfiguration> analogOutputList)
        {
            ThrowIfInitializing();

            if (!IsFeatureAvailable(DeviceFeature.AnalogOutputs))
            {
                throw new NotSupportedException($"Feature {DeviceFeature.AnalogOutputs} not supported!");
            }

            // Periodic measurement stays stopped during all limit writes. The finally block
            // restarts it even if a write throws partway, leaving the earlier outputs already
            // written.
            try
            {
                await this.StopMeasurement();

                // Each output gives one limit write to the chip. An empty list writes nothing, but
                // it still invalidates both features and restarts measurement.
                foreach (IAnalogOutputConfiguration output in analogOutputList)
                {
                    // The output's range becomes the measurand limit on the chip, keyed by the
                    // measurand of its selected data point.
                    await _i2cDevice.WriteMeasurandLimitAsync(output.SelectedDataPoint.Measurand, output.MeasurementRangeMin, output.MeasurementRangeMax);

                    // On devices whose display shows ranges, the unit system is owned by the
                    // display settings, so it is not taken from the outputs here.
                    if (IsFeatureAvailable(DeviceFeature.DisplayLines) && _i2cDevice is I2CAsicDeviceWithDisplay { LCD.SupportsRangeVisualization: true })
                    {
                        // Display is set in SetDisplaySettingsAsync
                        continue;
                    }

                    // Set UnitSystem (only read via DispSettings before)
                    this.UnitSystem = MVEnumerator.GetUnitSystem(output.SelectedDataPoint.Measurand);
                    // With several outputs, `UnitSystem` ends up as the one from the last output
                    // that reaches this point.
                    if (Logger.IsEnabled(LogLevel.Debug))
                    {
                        Logger.LogDebug("Set unit system to (read from output settings): {UnitSystem}", this.UnitSystem);
                    }
                }

                // Output limits and display lines share state on the chip, so both cached features
                // are dropped and re-read on next use.
                this.InvalidateFeature(DeviceFeature.AnalogOutputs);
                // These invalidations are skipped if any write above throws, because the finally
                // block only restarts measurement.
                this.InvalidateFeature(DeviceFeature.DisplayLines);
            }
            finally
            {
                await this.StartMeasurement();
            }
        }

        public Task SetARCParameterAsync(IAutomaticReCovery arc)
        {
            throw new NotImplementedException();
        }

        public Task SetCondensationGuardParameterAsync(ICondensationGuard condensationGuard)
        {
            throw new NotImplementedException();
        }

        public Task SetAutoZeroAsync(IAutoZero autoZero)
        {
            throw new NotImplementedException();
        }

        public Task SetAutoAdjustment2Async(IAutoAdjustment2 autoAdjustment2)
        {
            throw new NotImplementedException();
        }

        public Task SetAutoAdjustmentBehaviorAsync(IAutoAdjustmentBehavior autoAdjustmentBehavior)
        {
            throw new NotImplementedException();
        }

        public Task SetBACnetAsync(IBACnetProperties bacnet)
        {
            throw new NotImplementedException();
        }

        public Task SetCommunicationModeAsync(ICommunicationMode mode)
        {
            throw new NotImplementedException();
        }

        public Task SetCrossSectionAsync(IVolFlowCrossSection crossSection)
        {
            throw new NotImplementedException();
        }

        public Task SetCustomerInterfaceSettingsAsync(ICustomerInterfaceSettings interfaceSettings)
        {
            throw new NotImplementedException();
        }

        public Task SetCustomModbusMapAsync(ICustomModbusMap modbusMap)
        {
            throw new NotImplementedException();
        }

        public Task SetDifferentialPressureApplicationSettingsAsync(IDifferentialPressureApplications applicationSettings)
        {
            throw new NotImplementedException();
        }

        public async Task SetDisplaySettingsAsync(IDisplaySettings displaySettings, IReadOnlyCollection<IDisplayWindowLine> displayWindowLines)
        {
            if (_i2cDevice is II2CAsicDeviceWithDisplay displayDevice)
            {
                // The init check comes after the type check, so a device without a display gets
                // `NotSupportedException` even while initialising.
                ThrowIfInitializing();
                try
                {
                    await this.StopMeasurement();

                    // Written while measurement is stopped. If the write throws, the invalidations
                    // below are skipped, but measurement still restarts.
                    await displayDevice.WriteDisplaySettingsAsync(displaySettings, displayWindowLines);

                    // The display settings also determine the output limits on range-visualising
                    // devices, so both caches are dropped, as in `SetAnalogOutputsAsync`.
                    this.InvalidateFeature(DeviceFeature.AnalogOutputs);
                    this.InvalidateFeature(DeviceFeature.DisplayLines);
                }
                finally
                {
                    await this.StartMeasurement();
                }
            }
            else
            {
                throw new NotSupportedException($"Feature {DeviceFeature.DisplayLines} not supported!");
            }
        }
        public Task SetEthernetSettingsAsync(IEthernetSettings ethernetSettings)
        {
            throw new NotImplementedException();
        }

        public Task SetGasLibraryAsync(IGasLibrary gasLibrary)
        {
            throw new NotImplementedException();
        }

        public Task SetHeatingModesAsync(IReadOnlyCollection<IHeatingMode> heatingSettings)
        {
            throw new NotImplementedException();
        }

        public Task SetLowFlowCutOffAsync(ILowFlowCutOff lowFlowCutOff)
        {
            throw new NotImplementedException();
        }

        public Task SetLowHumidityOperationAsync(ILowHumidityOperation lowHumidityOperation)
        {
            throw new NotImplementedException();
        }

        public async Task SetHumidityNoiseReductionAsync(IHumidityNoiseReduction measurementFilter)
        {
            throw new NotImplementedException();
        }

        public Task SetMeasurementAveragingAsync(IAveraging averaging)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Unlike the other setters that write to the chip, this one does not check whether a
        /// feature is available before writing.
        /// </summary>
        public async Task SetMeasurementIntervalsAsync(IReadOnlyCollection<IMeasurementInterval> measurementIntervals)
        {
            ThrowIfInitializing();
            try
            {
                await this.StopMeasurement();
                // Single() throws unless exactly one interval is given. Measurement still restarts
                // because of the finally block.
                await _i2cDevice.WriteMeasurementIntervalAsync(measurementIntervals.Single());
            }
            finally
            {
                await this.StartMeasurement();
            }
        }

        public Task SetMediumCorrectionAsync(IMediumCorrection mediumCorrection)
        {
            throw new NotImplementedException();
        }

        public Task SetModbusMapValuesAsync(IModbusMap modbusMap)
        {
            throw new NotImplementedException();
        }

        public Task SetMultiPointCalibrationAsync(IMultiPointCalibration multiPointCalibration)
        {
            throw new NotImplementedException();
        }

        public Task SetOmniportFeatureAsync<T>(T omniportFeature) where T : OmniportFeature
        {
            throw new NotImplementedException();
        }

        public Task SetOpticalStatusIndicationAsync(IOpticalStatusIndication opticalStatusIndication)
        {
            throw new NotImplementedException();
        }

        public Task SetPressureCompensationAsync(IPressureCompensation pressureCompensation)
        {
            throw new NotImplementedException();
        }

        public Task SetProbesAsync(IProbeSettings probeSettings, IReadOnlyCollection<IProbeConfiguration> probeList)
        {
            throw new NotImplementedException();
        }

        public Task SetProbeSimulationAsync(IProbeSimulation probeSimulation)
        {
            throw new NotImplementedException();
        }

        public Task SetProbeWaterContentParamsAsync(IProbeConfiguration probe, IWaterContentParamsAB waterContentParams)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns a completed task and ignores the list, matching the empty list that
        /// `GetRelayOutputsAsync` returns.
        /// </summary>
        public Task SetRelayOutputsAsync(IReadOnlyCollection<IRelayOutputConfiguration> relayOutputList)
        {
            return Task.CompletedTask;
        }

        public Task SetResponseTimeAsync(IMeasurementInterval responseTime)
        {
            throw new NotImplementedException();
        }

        public Task SetSensingElementExchangeCounterAsync(ISensingElementExchangeCounter sensingElementExchangeCounter)
        {
            throw new NotImplementedException();
        }

        public Task SetSensingElementSettingsAsync(ISensingElement sensingElement)
        {
            throw new NotImplementedException();
        }

        public Task SetStandardRefValuesAsync(IRefTempAndPressureValue standardReferenceValues)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws, unlike `GetUserTextAsync`, which returns an empty string.
        /// </summary>
        public Task SetUserTextAsync(string userText)
        {
            throw new NotImplementedException();
        }

        public Task SetWaterContentParamsAsync(IWaterContentParamsAB waterContentParams)
        {
            throw new NotImplementedException();
        }

        public Task SetWorkingPressureAsync(IWorkingPressure workingPressure)
        {
            throw new NotImplementedException();
        }

        public Task UpdateFirmwareAsync(IFirmwareUpdateDefinition firmwareUpdate)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Dispose

        protected override async ValueTask DisposeAsyncCore()
        {
            // The base class is disposed before the bus is closed, so base cleanup can still use
            // the bus.
            await base.DisposeAsyncCore();
            // If `_i2cDevice` or its bus is null, nothing is closed and no exception is raised.
            _i2cDevice?.I2c?.Close();
        }
        #endregion
    }
}
