/*
 * Adapts an Ethernet-connected base station to the IEEDevice contract on top of FeatureDeviceBase.
 * Identity values and the set of available features come from the wrapped IEthernetDevice and its
 * BaseStationInfo, and the three base station feature objects are handed straight through from it
 * once their feature is reported available. Initializing Basic or any of the three base station
 * features marks all four initialized and starts the base class timers. Each timer tick then
 * fetches the connected devices, raises the data-changed event, logs the result and restarts the
 * timers. Most remaining members answer locally with fixed values, empty collections or an
 * exception, without contacting the device.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuaviTra.Downloader.DeviceFirmware;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Ethernet;
using QuaviTra.NetStd.Devices.Ethernet.Features.ConnectedDevices;
using QuaviTra.NetStd.Devices.Ethernet.Features.Probes;
using QuaviTra.NetStd.Devices.Ethernet.Features.Transmitters;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Features.EventLog;
using QuaviTra.NetStd.Devices.Features.Histograms;
using QuaviTra.NetStd.Devices.Features.MultiPointCalibration;
using QuaviTra.NetStd.Devices.Features.ProcessParameters;
using QuaviTra.NetStd.Devices.I2C.Features.Heating;
using QuaviTra.NetStd.Devices.I2C.Features.MeasurementMode;
using QuaviTra.NetStd.Devices.MCP2221.Features.MeasurementModes;
using QuaviTra.NetStd.Devices.MCP2221.Features.SensorSettings;
using QuaviTra.NetStd.Devices.Omniport.Features;
using QuaviTra.NetStd.Devices.Features.VolFlowCrossSection;

namespace QuaviTra.NetStd.Devices
{
    /// <summary>
    /// Represents a ComplexDevice with an Ethernet connection.
    /// </summary>
    internal class EEComplexDeviceEthernet : Features.FeatureDeviceBase, IEEDevice
    {
        #region private fields

        /// <summary>
        /// The underlying Ethernet device wrapper that provides access to the BasStation through Ethernet.
        /// </summary>
        private readonly IEthernetDevice _ethernetDevice;

        /// <summary>
        /// The resolved device name used for <see cref="IEEDevice.DeviceName"/>.
        /// Initialized during construction from the device interface.
        /// </summary>
        private readonly string _deviceName;

        /// <summary>
        /// Backing list for MeasurementValues and GetMeasurementValuesForCalibration; both return
        /// this same instance as a read-only view, and within this class the list is only read,
        /// never filled, so callers see an empty collection.
        /// </summary>
        private List<Features.MeasurementValue> _measurementValues = new List<Features.MeasurementValue>();

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EEComplexDeviceEthernet"/> class.
        /// </summary>
        /// <param name="device">
        /// The Ethernet device (must not be <c>null</c>).
        /// </param>
        public EEComplexDeviceEthernet(IEthernetDevice device)
        {
            // The reference is stored without a null check; a null device fails on the very next
            // line when BaseStationInfo is dereferenced, so the precondition in the parameter doc
            // is enforced only by that NullReferenceException.
            _ethernetDevice = device;
            // The serial number is captured once here into a get-only property, so later changes
            // to BaseStationInfo are not reflected in SerialNumber, whereas UniqueID reads
            // SerNrBase again on every access.
            SerialNumber = new LabeledValue() { PropertyName = nameof(SerialNumber), Value = _ethernetDevice.BaseStationInfo.SerNrBase };
            // Read once at construction; DeviceName and ModelText both return this stored value
            // rather than querying the device again.
            _deviceName = _ethernetDevice.BaseStationInfo.Model;
        }

        #endregion

        #region properties

        public IReadOnlyCollection<IFactoryResetItem> FactorySettings => throw new NotImplementedException();

        /// <summary>
        /// An empty array rather than null lets callers enumerate the available updates without a
        /// null check; the same pattern is used for the slave firmware list, configuration updates
        /// and slave serial numbers.
        /// </summary>
        public IReadOnlyCollection<IFirmwareUpdateDefinition> FirmwareUpdatesAvailable => Array.Empty<IFirmwareUpdateDefinition>();

        /// <summary>
        /// Each read creates a new default FirmwareInfo, so two reads never return the same
        /// instance and nothing set on one is seen by the next.
        /// </summary>
        public FirmwareInfo FirmwareRev { get => new FirmwareInfo(); }

        public IReadOnlyCollection<ILabeledValue> FirmwareRevSlaves => Array.Empty<ILabeledValue>();

        public ushort HWCode => throw new NotImplementedException();

        public IReadOnlyCollection<ICalibrationData> CustomerCalibration => throw new NotImplementedException();

        public bool CustomerCalibrationPointTypeSelectionAvailable => throw new NotImplementedException();

        public IReadOnlyCollection<IConfigurationUpdate> ConfigurationUpdates => Array.Empty<IConfigurationUpdate>();

        /// <summary>
        /// Fixed to EthernetStandard regardless of the wrapped device.
        /// </summary>
        public BusProtocolType DefaultBusProtocol => BusProtocolType.EthernetStandard;

        public string DeviceName => _deviceName ?? ModelText;

        public string? DeviceWarning => null;

        public bool IsBootloader => false;

        /// <summary>
        /// Constant true, marking this device as reached over the network; IsBootloader beside it
        /// is constant false.
        /// </summary>
        public bool IsNetwork => true;

        public ILogDataDownload LogData => throw new NotImplementedException();

        /// <summary>
        /// Fixed upper bound of three measurements shown at once for this device type.
        /// </summary>
        public int MaxNrOfDisplayedMeasurements => 3;

        public IReadOnlyCollection<IMeasurementValue> MeasurementValues => _measurementValues;

        public string? ModelText => _deviceName;

        public bool ProbeListUpdateEnabled { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public IProbeSimulation ProbeSimulationSettings => throw new NotImplementedException();

        /// <summary>
        /// Nullable bool left at null, the third state, instead of choosing true or false;
        /// SoftwareConfigJumperEnabled below does the same.
        /// </summary>
        public bool? SensorDiscoveryOn => null;

        public ILabeledValue? SerialNumber { get; }

        public IReadOnlyCollection<ILabeledValue> SerialNumberSlaves => Array.Empty<ILabeledValue>();

        public bool? SoftwareConfigJumperEnabled => null;

        /// <summary>
        /// Unlike SerialNumber, this reads SerNrBase from BaseStationInfo on every call, so it
        /// follows any change to that object after construction.
        /// </summary>
        public string? UniqueID => _ethernetDevice.BaseStationInfo.SerNrBase;

        public IConstantCurrentHeatingFeature ConstantCurrentHeating => throw new NotImplementedException();

        public IMeasurementModeFeature MeasurementMode => throw new NotImplementedException();

        public IMeasurementModeComplexFeature MeasurementModeComplex => throw new NotImplementedException();

        public IMeasurementModesFeature Mcp2221MeasurementModes => throw new NotImplementedException();

        public ISensorSettingsFeature Mcp2221SensorSettings => throw new NotImplementedException();

        /// <summary>
        /// The getter checks IsFeatureAvailable for BaseStationProbes first and throws when it is
        /// false, so callers only ever receive the wrapped device's probes object when the feature
        /// is listed in AvailableFeatures.
        /// </summary>
        public IBaseStationProbesFeature BaseStationProbes
        {
            get
            {
                if (!IsFeatureAvailable(DeviceFeature.BaseStationProbes))
                    throw new NotImplementedException();

                return _ethernetDevice.BaseStationProbes;
            }
        }
        /// <summary>
        /// Same gate as BaseStationProbes, keyed on DeviceFeature.BaseStationTransmitters; the
        /// returned object is the wrapped device's own transmitters feature.
        /// </summary>
        public IBaseStationTransmittersFeature BaseStationTransmitters
        {
            get
            {
                if (!IsFeatureAvailable(DeviceFeature.BaseStationTransmitters))
                    throw new NotImplementedException();

                return _ethernetDevice.BaseStationTransmitters;
            }
        }
        /// <summary>
        /// Same gate keyed on BaseStationConnectedDevices; MeasurementTimerElapsedAsync goes
        /// through this property, so polling also depends on the feature being reported available.
        /// </summary>
        public IBaseStationConnectedDevicesFeature BaseStationConnectedDevices
        {
            get
            {
                if (!IsFeatureAvailable(DeviceFeature.BaseStationConnectedDevices))
                    throw new NotImplementedException();

                return _ethernetDevice.BaseStationConnectedDevices;
            }
        }

        /// <summary>
        /// Forwards the wrapped device's feature set, which the base class consults in
        /// IsFeatureAvailable; the three feature getters above depend on it.
        /// </summary>
        protected override HashSet<DeviceFeature> AvailableFeatures => _ethernetDevice.AvailableFeatures;

        #endregion

        #region methods

        public Task ApplyFactorySettingsAsync(IFactoryResetItem factoryResetItem) => throw new NotImplementedException();

        public Task AuthenticateAsync(AuthLevel authLevel, string authPwd) => throw new NotImplementedException();

        public Task ChangeAuthAsync(AuthLevel authLevel, string authPwdOld, string authPwdNew) => throw new NotImplementedException();

        public Task CustomerCalibrationInitAsync(CalibrationType calibrationType, ICalibrationData calibrationData) => throw new NotImplementedException();

        public Task<CalibrationResult> CustomerCalibrationSetPointAsync(CalibrationType calibrationType, ICalibrationData calibrationData, double referenceValue, int currentPoint = 1, CalibrationPointType calibrationPointType = CalibrationPointType.Auto) => throw new NotImplementedException();

        public Task<string> ExportConfigurationAsync(string settingsFile, bool overwrite) => throw new NotImplementedException();

        public Task<IReadOnlyCollection<IAnalogOutputConfiguration>> GetAnalogOutputsAsync() => throw new NotImplementedException();

        public Task<IAutomaticReCovery> GetARCParameterAsync() => throw new NotImplementedException();

        public Task<IAutoAdjustment2> GetAutoAdjustment2Async() => throw new NotImplementedException();

        public Task<IAutoAdjustmentBehavior> GetAutoAdjustmentBehaviorAsync() => throw new NotImplementedException();

        public Task<IAutoZero> GetAutoZeroAsync() => throw new NotImplementedException();

        /// <summary>
        /// Completes immediately with a null result, so an awaiting caller receives null rather
        /// than an exception; GetCommunicationModeAsync below behaves the same way.
        /// </summary>
        public Task<IBACnetProperties> GetBACnetAsync() => Task.FromResult<IBACnetProperties>(null!);

        /// <summary>
        /// Completes synchronously with an empty collection; GetDeviceErrorsAsync below does the
        /// same, so callers always get a non-null, empty list.
        /// </summary>
        public async Task<IReadOnlyCollection<ICalibrationInfo>> GetCalibrationInfoAsync() => await Task.FromResult(Array.Empty<ICalibrationInfo>());

        public async Task<ICommunicationMode> GetCommunicationModeAsync() => await Task.FromResult<ICommunicationMode>(null!);

        public Task<IVolFlowCrossSection> GetCrossSectionAsync() => throw new NotImplementedException();

        public Task<ICondensationGuard> GetCondensationGuardParameterAsync() => throw new NotImplementedException();

        public ICustomerInterfaceSettings GetCustomerInterfaceSettings() => throw new NotImplementedException();

        public Task<ICustomModbusMap> GetCustomModbusMapAsync() => throw new NotImplementedException();

        public async Task<IReadOnlyCollection<IDeviceError>> GetDeviceErrorsAsync() => await Task.FromResult(Array.Empty<IDeviceError>());

        public Task<IDifferentialPressureApplications> GetDifferentialPressureApplicationSettingsAsync() => throw new NotImplementedException();

        public Task<(IDisplaySettings, IReadOnlyCollection<IDisplayWindowLine>)> GetDisplaySettingsAsync() => throw new NotImplementedException();

        public Task<IEthernetSettings?> GetEthernetSettingsAsync() => throw new NotImplementedException();

        public Task<IEventLog> GetEventLogAsync(Action<int> progressUpdate) => throw new NotImplementedException();

        /// <summary>
        /// No custom label is provided, whichever features are passed in.
        /// </summary>
        public string? GetFeatureCustomLabel(IEnumerable<DeviceFeature> viewRequiredFeatures) => null;

        public Task<IGasLibrary> GetGasLibraryAsync() => throw new NotImplementedException();

        public Task<IReadOnlyCollection<IHeatingMode>> GetHeatingModesAsync() => throw new NotImplementedException();

        public Task<IHistogramFeature> GetHistogramsAsync() => null!;

        public Task<ILogDataDownload> GetLogDataInfoAsync() => throw new NotImplementedException();

        public Task<ILowFlowCutOff> GetLowFlowCutOffAsync() => throw new NotImplementedException();

        public Task<ILowHumidityOperation?> GetLowHumidityOperationAsync() => throw new NotImplementedException();

        public async Task<IHumidityNoiseReduction> GetHumidityNoiseReductionAsync() => throw new NotImplementedException();

        public Task<IAveraging> GetMeasurementAveragingAsync() => throw new NotImplementedException();

        public Task<IReadOnlyCollection<IMeasurementInterval>> GetMeasurementIntervalsAsync() => throw new NotImplementedException();

        public Task<IMeasurementRange> GetMeasurementRangeAsync() => throw new NotImplementedException();

        /// <summary>
        /// The calibrationFeature argument is ignored; every feature gets the same collection that
        /// MeasurementValues returns.
        /// </summary>
        public IReadOnlyCollection<IMeasurementValue> GetMeasurementValuesForCalibration(DeviceFeature calibrationFeature) => MeasurementValues;

        public Task<IMediumCorrection> GetMediumCorrectionAsync() => throw new NotImplementedException();

        public Task<IModbusMap> GetModbusMapValuesAsync() => throw new NotImplementedException();

        public Task<IMultiPointCalibration?> GetMultiPointCalibrationAsync() => throw new NotImplementedException();

        public Task<T> GetOmniportFeatureAsync<T>() where T : OmniportFeature => throw new NotImplementedException();

        public Task<IOpticalStatusIndication> GetOpticalStatusIndicationAsync() => throw new NotImplementedException();

        public Task<IOutputSimulation> GetOutputSimulationAsync() => throw new NotImplementedException();

        public Task<IPressureCompensation> GetPressureCompensationAsync() => throw new NotImplementedException();

        public Task<bool> GetProbeModbusPropertiesAsync(IProbeConfiguration probe, bool checkCommunicationOnly) => throw new NotImplementedException();

        public Task<(IProbeSettings?, IReadOnlyCollection<IProbeConfiguration>?)> GetProbesAsync() => throw new NotImplementedException();

        public Task<IStatusInformation> GetProbeStatusInformationAsync(IProbeConfiguration probe) => throw new NotImplementedException();

        public Task<IWaterContentParamsAB> GetProbeWaterContentParamsAsync(IProbeConfiguration probe) => throw new NotImplementedException();

        /// <summary>
        /// Completes with an empty relay list; SetRelayOutputsAsync pairs with this by completing
        /// without doing anything, so a read-modify-write round trip neither fails nor changes
        /// anything.
        /// </summary>
        public Task<IReadOnlyCollection<IRelayOutputConfiguration>> GetRelayOutputsAsync() => Task.FromResult<IReadOnlyCollection<IRelayOutputConfiguration>>(Array.Empty<IRelayOutputConfiguration>());

        public Task<IMeasurementInterval> GetResponseTimeAsync() => throw new NotImplementedException();

        public Task<ISensingElement> GetSensingElementSettingsAsync() => throw new NotImplementedException();

        public Task<ISensingElementExchangeCounter> GetSensingElementExchangeCounterAsync() => throw new NotImplementedException();

        public Task<IRefTempAndPressureValue> GetStandardRefValuesAsync() => throw new NotImplementedException();

        public Task<IStatusInformation> GetStatusInformationAsync() => throw new NotImplementedException();

        public Task<string> GetUserTextAsync() => Task.FromResult(string.Empty);

        public Task<IWaterContentParamsAB> GetWaterContentParamsAsync() => throw new NotImplementedException();

        public Task<IWorkingPressure> GetWorkingPressureAsync() => throw new NotImplementedException();

        /// <summary>
        /// Delegates to the three-argument overload, passing this device as the target and null as
        /// the last argument, and returns that overload's string result.
        /// </summary>
        public async Task<string> ImportConfigurationAsync(string settingsFile) => await ImportConfigurationAsync(settingsFile, this, null);

        public bool IsProbeFeatureAvailable(IProbeConfiguration probe, DeviceFeature feature) => throw new NotImplementedException();

        public Task ReadLogDataAsync(string destination, DateTime? fromUTC, DateTime? toUTC, ushort stepWidth, MVCode[] mvCodes, System.Threading.CancellationToken cancellationToken) => throw new NotImplementedException();

        public Task SetAnalogOutputsAsync(IReadOnlyCollection<IAnalogOutputConfiguration> analogOutputList) => throw new NotImplementedException();

        public Task SetARCParameterAsync(IAutomaticReCovery arc) => throw new NotImplementedException();

        public Task SetAutoAdjustment2Async(IAutoAdjustment2 autoAdjustment2) => throw new NotImplementedException();

        public Task SetAutoAdjustmentBehaviorAsync(IAutoAdjustmentBehavior autoAdjustmentBehavior) => throw new NotImplementedException();

        public Task SetAutoZeroAsync(IAutoZero autoZero) => throw new NotImplementedException();

        public Task SetBACnetAsync(IBACnetProperties bacnet) => throw new NotImplementedException();

        public Task SetCommunicationModeAsync(ICommunicationMode mode) => throw new NotImplementedException();

        public Task SetCrossSectionAsync(IVolFlowCrossSection crossSection) => throw new NotImplementedException();

        public Task SetCondensationGuardParameterAsync(ICondensationGuard condensationGuard) => throw new NotImplementedException();

        public Task SetCustomerInterfaceSettingsAsync(ICustomerInterfaceSettings interfaceSettings) => throw new NotImplementedException();

        public Task SetCustomModbusMapAsync(ICustomModbusMap modbusMap) => throw new NotImplementedException();

        public Task SetDifferentialPressureApplicationSettingsAsync(IDifferentialPressureApplications applicationSettings) => throw new NotImplementedException();

        public Task SetDisplaySettingsAsync(IDisplaySettings displaySettings, IReadOnlyCollection<IDisplayWindowLine> displayWindowLines) => throw new NotImplementedException();

        public Task SetEthernetSettingsAsync(IEthernetSettings ethernetSettings) => throw new NotImplementedException();

        public Task SetGasLibraryAsync(IGasLibrary gasLibrary) => throw new NotImplementedException();

        public Task SetHeatingModesAsync(IReadOnlyCollection<IHeatingMode> heatingModes) => throw new NotImplementedException();

        public Task SetLowFlowCutOffAsync(ILowFlowCutOff lowFlowCutOff) => throw new NotImplementedException();

        public Task SetLowHumidityOperationAsync(ILowHumidityOperation lowHumidityOperation) => throw new NotImplementedException();

        public async Task SetHumidityNoiseReductionAsync(IHumidityNoiseReduction measurementFilter) => throw new NotImplementedException();

        public Task SetMeasurementAveragingAsync(IAveraging averaging) => throw new NotImplementedException();

        public Task SetMeasurementIntervalsAsync(IReadOnlyCollection<IMeasurementInterval> measurementIntervals) => throw new NotImplementedException();

        public Task SetMediumCorrectionAsync(IMediumCorrection mediumCorrection) => throw new NotImplementedException();

        public Task SetModbusMapValuesAsync(IModbusMap modbusMap) => throw new NotImplementedException();

        public Task SetMultiPointCalibrationAsync(IMultiPointCalibration multiPointCalibration) => throw new NotImplementedException();

        public Task SetOmniportFeatureAsync<T>(T omniportFeature) where T : OmniportFeature => throw new NotImplementedException();

        public Task SetOpticalStatusIndicationAsync(IOpticalStatusIndication opticalStatusIndication) => throw new NotImplementedException();

        public Task SetPressureCompensationAsync(IPressureCompensation pressureCompensation) => throw new NotImplementedException();

        public Task SetProbesAsync(IProbeSettings probeSettings, IReadOnlyCollection<IProbeConfiguration> probeList) => throw new NotImplementedException();

        public Task SetProbeSimulationAsync(IProbeSimulation probeSimulation) => throw new NotImplementedException();

        public Task SetProbeWaterContentParamsAsync(IProbeConfiguration probe, IWaterContentParamsAB waterContentParams) => throw new NotImplementedException();

        /// <summary>
        /// Accepts any list and completes at once; nothing is sent to the device or stored.
        /// </summary>
        public Task SetRelayOutputsAsync(IReadOnlyCollection<IRelayOutputConfiguration> relayOutputList) => Task.CompletedTask;

        public Task SetResponseTimeAsync(IMeasurementInterval responseTime) => throw new NotImplementedException();

        public Task SetSensingElementExchangeCounterAsync(ISensingElementExchangeCounter sensingElementExchangeCounter) => throw new NotImplementedException();

        public Task SetSensingElementSettingsAsync(ISensingElement sensingElementData) => throw new NotImplementedException();

        public Task SetStandardRefValuesAsync(IRefTempAndPressureValue standardReferenceValues) => throw new NotImplementedException();

        public Task SetUserTextAsync(string userText) => throw new NotImplementedException();

        public Task SetWaterContentParamsAsync(IWaterContentParamsAB waterContentParams) => throw new NotImplementedException();

        public Task SetWorkingPressureAsync(IWorkingPressure workingPressure) => throw new NotImplementedException();

        public Task UpdateFirmwareAsync(IFirmwareUpdateDefinition firmwareUpdate) => throw new NotImplementedException();

        /// <summary>
        /// Only the cases below react; any other feature falls through the switch, is not marked
        /// done and starts nothing, and the method still completes successfully.
        /// </summary>
        protected override Task InitFeatureAsync(DeviceFeature feature, IDeviceFeatureInitData data)
        {
            switch (feature)
            {
                // Any of these basic or base station features starts the whole device: all four
                // base station features are marked initialized together and the measurement timers
                // begin.
                case DeviceFeature.Basic:
                case DeviceFeature.BaseStationProbes:
                case DeviceFeature.BaseStationTransmitters:
                case DeviceFeature.BaseStationConnectedDevices:
                    // Basic is marked done even when the request came through one of the
                    // base station features, so every entry path ends in the same initialized
                    // state.
                    SetFeatureInitDone(DeviceFeature.Basic);
                    SetFeatureInitDone(DeviceFeature.BaseStationProbes);
                    SetFeatureInitDone(DeviceFeature.BaseStationTransmitters);
                    SetFeatureInitDone(DeviceFeature.BaseStationConnectedDevices);
                    // Timers start only after all four features are marked done, so the first tick
                    // of MeasurementTimerElapsedAsync can rely on BaseStationConnectedDevices
                    // having been initialized.
                    StartTimers();
                    break;

                // CSV logging is only marked initialized and starts no timers itself; rows are
                // written only by MeasurementTimerElapsedAsync, which runs once one of the cases
                // above has started the timers.
                case DeviceFeature.CsvDataLogging:
                    SetFeatureInitDone(feature);
                    break;
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// One polling cycle: timers are stopped before the connected devices are fetched and
        /// restarted in the finally block, so a slow fetch, event handler or CSV write is not
        /// joined by another tick of this method while it is still awaiting.
        /// </summary>
        protected override async Task MeasurementTimerElapsedAsync()
        {
            StopTimers();
            try
            {
                // Goes through the gated property, so if BaseStationConnectedDevices is not in
                // AvailableFeatures the exception escapes from here, after the finally block has
                // restarted the timers.
                var devices = await BaseStationConnectedDevices.GetConnectedDevicesAsync();
                // A null result skips both the event and the CSV write for this cycle; a non-null
                // but empty list still goes through both.
                if (devices != null)
                {
                    // fire all measurement events only,
                    // if data was updated within ConnectedDevices.GetConnectedDevicesAsync
                    BaseStationConnectedDevices.FireConnectedDeviceDataChanged(devices);
                    // Runs after the event handlers have returned and uses the same device list
                    // they received, so the logged rows match what subscribers were sent.
                    await _dataLogging.LogDataToCsv(devices);
                }
            }
            finally
            {
                // If the fetch, the event handlers or the CSV write throw, the timers are still
                // restarted here so polling continues.
                StartTimers();
            }
        }

        #endregion
    }
}
