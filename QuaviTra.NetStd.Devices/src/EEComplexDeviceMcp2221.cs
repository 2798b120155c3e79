/*
 * Adapts a device reached through an MCP2221 bridge to the IEEDevice interface. Most members
 * either throw NotImplementedException or return fixed empty, null or constant values. The real
 * behaviour sits in feature initialization and the measurement timer. Initializing the Basic
 * feature turns the wrapped device's available measurand codes into MeasurementValue entries,
 * starts the timers, and marks Basic done. Only after that does each MeasurementTimerElapsedAsync
 * call read measurands from the wrapped device, update every value in place and log the reading to
 * CSV. Feature availability, serial number and model text all come from the wrapped IMcpDevice,
 * and Dispose releases its Modbus protocol before the base class.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using QuaviTra.Downloader.DeviceFirmware;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Features.EventLog;
using QuaviTra.NetStd.Devices.Features.Histograms;
using QuaviTra.NetStd.Devices.Features.ProcessParameters;
using QuaviTra.NetStd.Devices.I2C.Features.Heating;
using QuaviTra.NetStd.Devices.I2C.Features.MeasurementMode;
using QuaviTra.NetStd.Devices.MCP2221;
using QuaviTra.NetStd.Devices.MCP2221.Features.MeasurementModes;
using QuaviTra.NetStd.Devices.MCP2221.Features.SensorSettings;
using QuaviTra.NetStd.Devices.Omniport.Features;

namespace QuaviTra.NetStd.Devices
{
    /// <summary>
    /// Wraps exactly one IMcpDevice. Apart from the measurement list, every piece of device state
    /// is read from that wrapped object.
    /// </summary>
    class EEComplexDeviceMcp2221 : FeatureDeviceBase, IEEDevice
    {
        /// <summary>
        /// Set once in the constructor. Serial, model text, feature set, measurand codes and live
        /// readings are all delegated to it.
        /// </summary>
        private readonly IMcpDevice _mcpDevice;
        /// <summary>
        /// Copied from ModelText at construction and never changed. If it is null, DeviceName falls
        /// back to reading ModelText live on each call.
        /// </summary>
        private readonly string _deviceName;
        /// <summary>
        /// Starts as an empty list, so MeasurementValues and the timer loop have something to
        /// iterate before Basic is initialized. InitFeatureAsync replaces the whole list rather
        /// than adding to it.
        /// </summary>
        private List<MeasurementValue> _MeasurementValues = new List<MeasurementValue>();
        /// <summary>
        /// The device argument is not null-checked. Reading device.Serial below throws a
        /// NullReferenceException if it is null.
        /// </summary>
        public EEComplexDeviceMcp2221(IMcpDevice device)
        {
            _mcpDevice = device;
            // Built once from the serial at construction, so it is a snapshot. UniqueID, by
            // contrast, reads Serial from the wrapped device on every access.
            SerialNumber = new LabeledValue()
            {
                PropertyName = "SerialNumber",
                Value = _mcpDevice.Serial
            };

            _deviceName = device.ModelText;
        }

        public string DeviceName => _deviceName ?? ModelText;

        public string DeviceWarning => null;

        /// <summary>
        /// Reading this throws synchronously. Like every other member here whose body throws
        /// NotImplementedException, callers must not touch it for this device type.
        /// </summary>
        public IReadOnlyCollection<IFactoryResetItem> FactorySettings => throw new NotImplementedException();

        /// <summary>
        /// Each read allocates a new empty array, so two reads never return the same instance.
        /// </summary>
        public IReadOnlyCollection<IFirmwareUpdateDefinition> FirmwareUpdatesAvailable => new IFirmwareUpdateDefinition[0];

        /// <summary>
        /// Returns a freshly constructed default FirmwareInfo on every read; no firmware version is
        /// queried from the device.
        /// </summary>
        public FirmwareInfo FirmwareRev => new FirmwareInfo();

        public IReadOnlyCollection<ILabeledValue> FirmwareRevSlaves => new ILabeledValue[0];

        public ushort HWCode => throw new NotImplementedException();

        public bool IsBootloader => false;

        public bool IsNetwork => false;

        public ILogDataDownload LogData => throw new NotImplementedException();

        /// <summary>
        /// Fixed at 3 regardless of how many measurement values InitFeatureAsync creates.
        /// </summary>
        public int MaxNrOfDisplayedMeasurements => 3;

        /// <summary>
        /// Exposes the list object itself, so callers see values that the timer updates in place. A
        /// reference taken before Basic init still points to the old empty list, because
        /// initialization swaps the field to a new list.
        /// </summary>
        public IReadOnlyCollection<IMeasurementValue> MeasurementValues => _MeasurementValues;

        public string ModelText => _mcpDevice.ModelText;

        public bool ProbeListUpdateEnabled { 
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public IProbeSimulation ProbeSimulationSettings => throw new NotImplementedException();

        public bool? SensorDiscoveryOn => null;

        public ILabeledValue SerialNumber { get; }

        public IReadOnlyCollection<ILabeledValue> SerialNumberSlaves => new ILabeledValue[0];

        public bool? SoftwareConfigJumperEnabled => null;

        /// <summary>
        /// Same source as SerialNumber but read live, so the two could differ only if the wrapped
        /// device's Serial changes after construction.
        /// </summary>
        public string UniqueID => _mcpDevice.Serial;

        public IConstantCurrentHeatingFeature ConstantCurrentHeating => throw new NotImplementedException();

        public IMeasurementModeFeature MeasurementMode => throw new NotImplementedException();

        public IMeasurementModeComplexFeature MeasurementModeComplex => throw new NotImplementedException();

        public IReadOnlyCollection<ICalibrationData> CustomerCalibration => throw new NotImplementedException();

        public bool CustomerCalibrationPointTypeSelectionAvailable => throw new NotImplementedException();

        public IReadOnlyCollection<IConfigurationUpdate> ConfigurationUpdates => Array.Empty<IConfigurationUpdate>();

        /// <summary>
        /// The only bus protocol this adapter reports as its default.
        /// </summary>
        public BusProtocolType DefaultBusProtocol => BusProtocolType.MCP2221;

        /// <summary>
        /// Gated on the feature set: if DeviceFeature.Mcp2221MeasurementMode is not available,
        /// reading this throws instead of returning null.
        /// </summary>
        public IMeasurementModesFeature Mcp2221MeasurementModes
        {
            get
            {
                if (!IsFeatureAvailable(DeviceFeature.Mcp2221MeasurementMode))
                {
                    throw new NotImplementedException();
                }

                // Hands back the wrapped device's own feature object, so changes made through it
                // go straight to the device.
                return this._mcpDevice.MeasurementModes;
            }
        }

        /// <summary>
        /// Gated the same way as Mcp2221MeasurementModes, but on
        /// DeviceFeature.Mcp2221SensorSettings.
        /// </summary>
        public ISensorSettingsFeature Mcp2221SensorSettings
        {
            get
            {
                if (!IsFeatureAvailable(DeviceFeature.Mcp2221SensorSettings))
                {
                    throw new NotImplementedException();
                }

                return _mcpDevice.SensorSettings;
            }
        }

        public QuaviTra.NetStd.Devices.Ethernet.Features.Probes.IBaseStationProbesFeature BaseStationProbes => throw new NotImplementedException();

        public QuaviTra.NetStd.Devices.Ethernet.Features.Transmitters.IBaseStationTransmittersFeature BaseStationTransmitters => throw new NotImplementedException();

        public QuaviTra.NetStd.Devices.Ethernet.Features.ConnectedDevices.IBaseStationConnectedDevicesFeature BaseStationConnectedDevices => throw new NotImplementedException();

        /// <summary>
        /// The base class's feature set is taken from the wrapped device, so which features count
        /// as available depends on what that device reports.
        /// </summary>
        protected override HashSet<DeviceFeature> AvailableFeatures => _mcpDevice.AvailableFeatures;

        public Task ApplyFactorySettingsAsync(IFactoryResetItem factoryResetItem)
        {
            throw new NotImplementedException();
        }

        public Task AuthenticateAsync(AuthLevel authLevel, string authPwd)
        {
            throw new NotImplementedException();
        }

        public Task ChangeAuthAsync(AuthLevel authLevel, string authPwdOld, string authPwdNew)
        {
            throw new NotImplementedException();
        }

        public Task CustomerCalibrationInitAsync(CalibrationType calibrationType, ICalibrationData calibrationData)
        {
            throw new NotImplementedException();
        }

        public Task<CalibrationResult> CustomerCalibrationSetPointAsync(CalibrationType calibrationType, ICalibrationData calibrationData, double referenceValue, int currentPoint = 1, CalibrationPointType calibrationPointType = CalibrationPointType.Auto)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Delegates to a three-argument overload, passing this instance as the device to export
        /// from.
        /// </summary>
        public async Task<string> ExportConfigurationAsync(string settingsFile, bool overwrite)
        {
            return await ExportConfigurationAsync(settingsFile, overwrite, this);
        }

        public Task<IReadOnlyCollection<IAnalogOutputConfiguration>> GetAnalogOutputsAsync()
        {
            throw new NotImplementedException();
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
        /// Completes with null rather than throwing, so callers awaiting it must handle a null
        /// result.
        /// </summary>
        public async Task<IBACnetProperties> GetBACnetAsync()
        {
            return await Task.FromResult((IBACnetProperties)null);
        }

        /// <summary>
        /// Completes with an empty collection, so callers can enumerate it without a null check.
        /// </summary>
        public async Task<IReadOnlyCollection<ICalibrationInfo>> GetCalibrationInfoAsync()
        {
            return await Task.FromResult(Array.Empty<ICalibrationInfo>()).ConfigureAwait(false);
        }

        public async Task<ICommunicationMode> GetCommunicationModeAsync()
        {
            // Like GetBACnetAsync, this resolves to null instead of throwing.
            return await Task.FromResult((ICommunicationMode)null);
        }

        public Task<QuaviTra.NetStd.Devices.Features.VolFlowCrossSection.IVolFlowCrossSection> GetCrossSectionAsync()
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

        /// <summary>
        /// Always reports no errors; nothing is read from the device.
        /// </summary>
        public async Task<IReadOnlyCollection<IDeviceError>> GetDeviceErrorsAsync()
        {
            return await Task.FromResult(Array.Empty<IDeviceError>()).ConfigureAwait(false);
        }

        /// <summary>
        /// Ignores its argument and returns null for any set of features.
        /// </summary>
        public string GetFeatureCustomLabel(IEnumerable<DeviceFeature> viewRequiredFeatures)
        {
            return null;
        }

        public Task<IEventLog> GetEventLogAsync(Action<int> progressUpdate)
        {
            throw new NotImplementedException();
        }

        public Task<IDifferentialPressureApplications> GetDifferentialPressureApplicationSettingsAsync()
        {
            throw new NotImplementedException();
        }

        public Task<(IDisplaySettings, IReadOnlyCollection<IDisplayWindowLine>)> GetDisplaySettingsAsync()
        {
            throw new NotImplementedException();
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

        public Task<IMediumCorrection> GetMediumCorrectionAsync()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Because this method is async, the exception is stored in the returned Task and surfaces
        /// only when the task is awaited. The non-async throwers here throw as soon as they are
        /// called.
        /// </summary>
        public async Task<IHumidityNoiseReduction> GetHumidityNoiseReductionAsync()
        {
            throw new NotImplementedException();
        }

        public Task<IAveraging> GetMeasurementAveragingAsync()
        {
            throw new NotImplementedException();
        }

        public Task<IReadOnlyCollection<IMeasurementInterval>> GetMeasurementIntervalsAsync()
        {
            throw new NotImplementedException();
        }

        public Task<IMeasurementRange> GetMeasurementRangeAsync()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The calibrationFeature argument is ignored; it returns the same collection as
        /// MeasurementValues for any feature.
        /// </summary>
        public IReadOnlyCollection<IMeasurementValue> GetMeasurementValuesForCalibration(DeviceFeature calibrationFeature)
        {
            return MeasurementValues;
        }

        public Task<IModbusMap> GetModbusMapValuesAsync()
        {
            throw new NotImplementedException();
        }

        public Task<QuaviTra.NetStd.Devices.Features.MultiPointCalibration.IMultiPointCalibration> GetMultiPointCalibrationAsync()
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

        /// <summary>
        /// Empty relay list. The matching setter accepts any list and does nothing, so the two stay
        /// consistent.
        /// </summary>
        public async Task<IReadOnlyCollection<IRelayOutputConfiguration>> GetRelayOutputsAsync()
        {
            return await Task.FromResult(Array.Empty<IRelayOutputConfiguration>()).ConfigureAwait(false);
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

        /// <summary>
        /// Completes with an empty string, while SetUserTextAsync throws, so user text can be read
        /// but not written.
        /// </summary>
        public async Task<string> GetUserTextAsync()
        {
            return await Task.FromResult(string.Empty);
        }

        public Task<IWaterContentParamsAB> GetWaterContentParamsAsync()
        {
            throw new NotImplementedException();
        }

        public Task<IWorkingPressure> GetWorkingPressureAsync()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Delegates to a three-argument overload with this instance and null as the extra
        /// arguments.
        /// </summary>
        public async Task<string> ImportConfigurationAsync(string settingsFile)
        {
            return await ImportConfigurationAsync(settingsFile, this, null);
        }

        public bool IsProbeFeatureAvailable(IProbeConfiguration probe, DeviceFeature feature)
        {
            throw new NotImplementedException();
        }

        public Task ReadLogDataAsync(string destination, DateTime? fromUTC, DateTime? toUTC, ushort stepWidth, MVCode[] mvCodes, System.Threading.CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public Task SetAnalogOutputsAsync(IReadOnlyCollection<IAnalogOutputConfiguration> analogOutputList)
        {
            throw new NotImplementedException();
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

        public Task SetCrossSectionAsync(QuaviTra.NetStd.Devices.Features.VolFlowCrossSection.IVolFlowCrossSection crossSection)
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

        public Task SetDisplaySettingsAsync(IDisplaySettings displaySettings, IReadOnlyCollection<IDisplayWindowLine> displayWindowLines)
        {
            throw new NotImplementedException();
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

        public Task SetMediumCorrectionAsync(IMediumCorrection mediumCorrection)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// An async method that throws: the exception is carried by the returned Task, as in
        /// GetHumidityNoiseReductionAsync.
        /// </summary>
        public async Task SetHumidityNoiseReductionAsync(IHumidityNoiseReduction measurementFilter)
        {
            throw new NotImplementedException();
        }

        public Task SetMeasurementAveragingAsync(IAveraging averaging)
        {
            throw new NotImplementedException();
        }

        public Task SetMeasurementIntervalsAsync(IReadOnlyCollection<IMeasurementInterval> measurementIntervals)
        {
            throw new NotImplementedException();
        }

        public Task SetModbusMapValuesAsync(IModbusMap modbusMap)
        {
            throw new NotImplementedException();
        }

        public Task SetMultiPointCalibrationAsync(QuaviTra.NetStd.Devices.Features.MultiPointCalibration.IMultiPointCalibration multiPointCalibration)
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
        /// Completes immediately and ignores relayOutputList, including a null list.
        /// </summary>
        public async Task SetRelayOutputsAsync(IReadOnlyCollection<IRelayOutputConfiguration> relayOutputList)
        {
            await Task.CompletedTask;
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

        /// <summary>
        /// The null-conditional calls skip disposal when either the wrapped device or its
        /// ModbusProtocol is null. The protocol is disposed before base.Dispose runs.
        /// </summary>
        public void Dispose()
        {
            _mcpDevice?.ModbusProtocol?.Dispose();

            base.Dispose();
            // Suppresses finalization after both disposals have run.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Any feature not listed in the switch falls through and returns without being marked
        /// initialized.
        /// </summary>
        protected override async Task InitFeatureAsync(DeviceFeature feature, IDeviceFeatureInitData data)
        {
            switch (feature)
            {
                case DeviceFeature.Basic:
                    // Each (measurand code, limit) tuple from the wrapped device becomes one main
                    // MeasurementValue. Its Id is the code's class cast to int, so two codes of
                    // the same class get the same Id. For example, three available codes give a
                    // new list of three values, and that list replaces the old one.
                    _MeasurementValues = _mcpDevice.AvailableMVCodes
                    .Select(x => new MeasurementValue(new DataPointConfiguration()
                    {
                        Id = (int)x.Item1.GetClass(),
                        Measurand = x.Item1,
                        MainMeasurand = true,
                        MeasurandLimit = x.Item2
                    }))
                    .ToList();

                    // Timers start after the list is filled, so the first timer tick already
                    // iterates the new values. Until Basic is marked done below, ticks return
                    // without reading.
                    StartTimers();

                    // CSV logging needs no separate setup here; it is marked done as part of
                    // Basic, but only when the feature is available.
                    if (IsFeatureAvailable(DeviceFeature.CsvDataLogging))
                    {
                        SetFeatureInitDone(DeviceFeature.CsvDataLogging);
                    }

                    // Jumps to the shared block with feature still equal to Basic. So the
                    // SetFeatureInitDone(feature) there marks Basic as done, not AnalogOutputs,
                    // and Basic becomes initialized only after the list exists and the timers are
                    // running.
                    goto case DeviceFeature.AnalogOutputs;

                // These features need no device I/O; each is simply marked initialized when
                // requested.
                case DeviceFeature.AnalogOutputs:
                case DeviceFeature.AnalogOutputInformation:
                case DeviceFeature.DisplayLines:
                case DeviceFeature.CustomerCalibration:
                case DeviceFeature.FactorySettings:
                case DeviceFeature.MeasurementInterval:
                    SetFeatureInitDone(feature);
                    // Awaiting an already completed task keeps the method's async form without
                    // doing any work.
                    await Task.CompletedTask;
                    return;
            }
        }

        /// <summary>
        /// Does nothing until Basic is initialized, which is also what guarantees
        /// _MeasurementValues has been built from the device's codes.
        /// </summary>
        protected override async Task MeasurementTimerElapsedAsync()
        {
            if (IsFeatureInitialized(DeviceFeature.Basic))
            {
                // Any exception from the device read propagates out of this method, and then no
                // values are updated or logged for this tick.
                var measurands = await _mcpDevice.ReadMeasurandsAsync();
                foreach (var mv in _MeasurementValues)
                {
                    // Matched by each value's Unit. If the reading has no entry for it, the value
                    // becomes NaN rather than keeping the previous reading. For example, with
                    // values for two units and a reading containing only the first, the second
                    // shows NaN.
                    if (measurands.TryGetValue(mv.Unit, out double value))
                        mv.CurrentValue = value;
                    else
                        mv.CurrentValue = double.NaN;
                }

                // Copies the readings into a new dictionary and logs them with the device name and
                // unique ID. The whole reading is logged, including entries that no
                // MeasurementValue matched.
                await _dataLogging.LogDataToCsv(measurands.ToDictionary(kvp => kvp.Key, kvp => kvp.Value), DeviceName, UniqueID);
            }
        }
    }
}
