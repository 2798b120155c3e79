/*
 * Represents an Omniport device reached through an IOmniportProtocol and exposes it as an
 * IEEDevice built on FeatureDeviceBase. The two static Create methods build instances either from
 * a ProtocolScanResultOmniport or from an explicit protocol, type, name and serial, and the
 * constructors only store these values without talking to the device. Device traffic goes through
 * the OmniportFeatures registry. InitFeatureAsync handles features found there and, for the basic
 * feature, reads it from the device to fill SerialNumber, FirmwareRev and Manufacturer.
 * GetOmniportFeatureAsync reads a registered feature with the basic feature as context, and
 * SetOmniportFeatureAsync writes a changed one back. All of these use the shared _protocol field,
 * which DisposeAsyncCore detaches and clears, so device calls belong before disposal.
 */
using QuaviTra.Downloader.DeviceFirmware;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.Protocol.Omniport;
using QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;
using QuaviTra.NetStd.Communication.Scan;
using QuaviTra.NetStd.Communication.Scan.Omniport;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Ethernet.Features.ConnectedDevices;
using QuaviTra.NetStd.Devices.Ethernet.Features.Probes;
using QuaviTra.NetStd.Devices.Ethernet.Features.Transmitters;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Features.EventLog;
using QuaviTra.NetStd.Devices.Features.Histograms;
using QuaviTra.NetStd.Devices.Features.ProcessParameters;
using QuaviTra.NetStd.Devices.I2C.Features;
using QuaviTra.NetStd.Devices.I2C.Features.Heating;
using QuaviTra.NetStd.Devices.I2C.Features.MeasurementMode;
using QuaviTra.NetStd.Devices.MCP2221.Features.SensorSettings;
using QuaviTra.NetStd.Devices.Omniport.Features;
using QuaviTra.NetStd.FastIOW;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Omniport
{
    /// <summary>
    /// Omniport device class.
    /// Different device types.
    /// </summary>
    internal class EEComplexDeviceOmniport : FeatureDeviceBase, IEEDevice
    {
        /// <summary>
        /// This is the single connection shared by authentication, feature reads, feature writes
        /// and feature initialization. The constructor sets it once, and only DisposeAsyncCore sets
        /// it back to null. Every method that sends to the device dereferences it with the
        /// null-forgiving operator instead of checking it. Those methods therefore rely on being
        /// called while the field is still set, which means before the instance is disposed.
        /// </summary>
        private IOmniportProtocol? _protocol;

        /// <summary>
        /// Initializes a new instance of the <see cref="EEComplexDeviceOmniport"/> class.
        /// Omniport device creator via params.
        /// </summary>
        /// <param name="protocol">protocol for communication to device.</param>
        /// <param name="type">device type value.</param>
        /// <param name="name">device name value.</param>
        /// <param name="serial">serial number value.</param>
        private EEComplexDeviceOmniport(IOmniportProtocol protocol, string type, string name, string serial)
        {
            // The protocol is stored as given and nothing is sent yet, so creating an instance
            // needs no device round trip. The first actual communication happens on
            // authentication, on a feature read or write, or when the base class initializes
            // features through InitFeatureAsync.
            _protocol = protocol;

            // DeviceName, ModelText and UniqueID are get-only auto-properties, so these
            // assignments fix them for the whole lifetime of the instance. Later reads of the
            // basic feature update SerialNumber but never touch these three values, even if the
            // device reports something different from what the scan result or caller supplied.
            DeviceName = name;
            // The type string from the scan result or the caller becomes ModelText unchanged. No
            // parsing, mapping or validation happens here, so whatever text arrives is what
            // callers of ModelText see.
            ModelText = type;
            // The serial passed at creation doubles as UniqueID, the identity the instance keeps.
            // It is a separate value from the SerialNumber property. SerialNumber stays at the
            // null placed by default! until InitFeatureAsync has read the basic feature from the
            // device.
            UniqueID = serial;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EEComplexDeviceOmniport"/> class.
        /// Omniport device creator via scan result.
        /// </summary>
        /// <param name="omniport">omniport device container from scan result.</param>
        private EEComplexDeviceOmniport(ProtocolScanResultOmniport omniport)
            : this(omniport.Protocol, omniport.DeviceType, omniport.DeviceName, omniport.Serial)
        {
            // nothing to do
        }

        /// <inheritdoc/>
        public IReadOnlyCollection<ICalibrationData> CustomerCalibration => throw new NotImplementedException();

        /// <inheritdoc/>
        public bool CustomerCalibrationPointTypeSelectionAvailable => throw new NotImplementedException();

        /// <inheritdoc/>
        public IReadOnlyCollection<IConfigurationUpdate> ConfigurationUpdates => [];

        /// <inheritdoc/>
        public BusProtocolType DefaultBusProtocol => BusProtocolType.LPCommUSB;

        /// <inheritdoc/>
        public string DeviceName { get; }

        /// <inheritdoc/>
        public string? DeviceWarning => default;

        /// <inheritdoc/>
        [SuppressMessage("Maintainability", "CA1508:Avoid dead conditional code", Justification = "better readability")]
        public override int DisposePriority => 1;

        /// <inheritdoc/>
        public IReadOnlyCollection<IFactoryResetItem> FactorySettings => throw new NotImplementedException();

        /// <inheritdoc/>
        public IReadOnlyCollection<IFirmwareUpdateDefinition> FirmwareUpdatesAvailable => [];

        /// <summary>
        /// Gets the firmware for the master. Is <see langword="null"/> for the device
        /// without slaves.. <br />
        /// If master type is <see cref="FirmwareTypes.unknown"/>, the master does not firmware version string.
        /// </summary>
        public FirmwareInfo FirmwareRev { get; private set; } = default!;

        /// <inheritdoc/>
        public IReadOnlyCollection<ILabeledValue> FirmwareRevSlaves => [];

        /// <inheritdoc/>
        public ushort HWCode => throw new NotImplementedException();

        /// <inheritdoc/>
        public bool IsBootloader => false;

        /// <inheritdoc/>
        public bool IsNetwork => false;

        /// <summary>
        /// Gets the manufacturer of the device.
        /// </summary>
        /// <remarks> Only set if has been successfully read during feature init.</remarks>
        public OmniportManufacturer Manufacturer { get; private set; }

        /// <inheritdoc/>
        public int MaxNrOfDisplayedMeasurements => throw new NotImplementedException();

        /// <inheritdoc/>
        public IReadOnlyCollection<IMeasurementValue> MeasurementValues => throw new NotImplementedException();

        /// <inheritdoc/>
        public string ModelText { get; }

        /// <inheritdoc/>
        public bool ProbeListUpdateEnabled { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        /// <inheritdoc/>
        public IProbeSimulation ProbeSimulationSettings => throw new NotImplementedException();

        /// <inheritdoc/>
        public bool? SensorDiscoveryOn => throw new NotImplementedException();

        /// <inheritdoc/>
        public ILabeledValue SerialNumber { get; private set; } = default!;

        /// <inheritdoc/>
        public IReadOnlyCollection<ILabeledValue> SerialNumberSlaves => [];

        /// <inheritdoc/>
        public bool? SoftwareConfigJumperEnabled => default;

        /// <inheritdoc/>
        public string UniqueID { get; }

        /// <inheritdoc/>
        public IConstantCurrentHeatingFeature ConstantCurrentHeating => throw new NotImplementedException();

        /// <inheritdoc/>
        public IMeasurementModeFeature MeasurementMode => throw new NotImplementedException();

        /// <inheritdoc/>
        public IMeasurementModeComplexFeature MeasurementModeComplex => throw new NotImplementedException();

        /// <inheritdoc/>
        public MCP2221.Features.MeasurementModes.IMeasurementModesFeature Mcp2221MeasurementModes => throw new NotImplementedException();

        /// <inheritdoc/>
        public ISensorSettingsFeature Mcp2221SensorSettings => throw new NotImplementedException();

        /// <inheritdoc/>
        public IBaseStationProbesFeature BaseStationProbes => throw new NotImplementedException();

        /// <inheritdoc/>
        public IBaseStationTransmittersFeature BaseStationTransmitters => throw new NotImplementedException();

        /// <inheritdoc/>
        public IBaseStationConnectedDevicesFeature BaseStationConnectedDevices => throw new NotImplementedException();

        /// <inheritdoc/>
        protected override HashSet<DeviceFeature> AvailableFeatures =>
             [.. OmniportFeatures.Available.Select(x => x.DeviceFeature)];

        /// <inheritdoc/>
        public Task ApplyFactorySettingsAsync(IFactoryResetItem factoryResetItem) => throw new NotImplementedException();

        /// <inheritdoc/>
        public async Task AuthenticateAsync(AuthLevel authLevel, string authPwd)
        {
            // Only the user level maps onto an Omniport command. Any other AuthLevel is rejected
            // before anything is sent, so the device receives no request at all for those levels.
            // For the user level, the password string is passed as the PIN code as it is, without
            // any local check of its length or content.
            if (authLevel != AuthLevel.User)
            {
                throw new NotImplementedException();
            }
            // Command: Set PIN code
            await _protocol!.SendCommandAsync(new SetPinCode(authPwd));
        }

        /// <inheritdoc/>
        public Task ChangeAuthAsync(AuthLevel authLevel, string authPwdOld, string authPwdNew) => throw new NotImplementedException();

        /// <summary>
        /// Create an instance of OmniPort device of the <see cref="EEComplexDeviceOmniport"/> class.
        /// Factory method to create.
        /// </summary>
        /// <param name="omniport">scan result object.</param>
        /// <returns>OmniPort device created as a class of <see cref="IEEDevice"/> type.</returns>
        public static IEEDevice Create(ProtocolScanResultOmniport omniport) => new EEComplexDeviceOmniport(omniport);

        /// <summary>
        /// Create an instance of OmniPort device of the <see cref="EEComplexDeviceOmniport"/> class.
        /// Creator without scan result.
        /// </summary>
        /// <param name="protocol">Protocol for communication with device.</param>
        /// <param name="type">device type value.</param>
        /// <param name="name">device name value.</param>
        /// <param name="serial">serial number value.</param>
        /// <returns>Omniport device created as a class of <see cref="IEEDevice"/> type.</returns>
        public static IEEDevice Create(IOmniportProtocol protocol, string type, string name, string serial) => new EEComplexDeviceOmniport(protocol, type, name, serial);

        /// <inheritdoc/>
        public Task CustomerCalibrationInitAsync(CalibrationType calibrationType, ICalibrationData calibrationData) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<CalibrationResult> CustomerCalibrationSetPointAsync(CalibrationType calibrationType, ICalibrationData calibrationData, double referenceValue, int currentPoint = 1, CalibrationPointType calibrationPointType = CalibrationPointType.Auto) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<string> ExportConfigurationAsync(string settingsFile, bool overwrite) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<IReadOnlyCollection<IAnalogOutputConfiguration>> GetAnalogOutputsAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<IAutomaticReCovery> GetARCParameterAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<IAutoAdjustment2> GetAutoAdjustment2Async() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<IAutoAdjustmentBehavior> GetAutoAdjustmentBehaviorAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<IAutoZero> GetAutoZeroAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<IBACnetProperties?> GetBACnetAsync() => Task.FromResult<IBACnetProperties?>(null);

        /// <inheritdoc/>
        public async Task<IReadOnlyCollection<ICalibrationInfo>> GetCalibrationInfoAsync() => await Task.FromResult(Array.Empty<ICalibrationInfo>());

        /// <inheritdoc/>
        public Task<ICommunicationMode> GetCommunicationModeAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<ICondensationGuard> GetCondensationGuardParameterAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<QuaviTra.NetStd.Devices.Features.VolFlowCrossSection.IVolFlowCrossSection?> GetCrossSectionAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public ICustomerInterfaceSettings GetCustomerInterfaceSettings() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<ICustomModbusMap> GetCustomModbusMapAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<IReadOnlyCollection<IDeviceError>> GetDeviceErrorsAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<IDifferentialPressureApplications> GetDifferentialPressureApplicationSettingsAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<(IDisplaySettings, IReadOnlyCollection<IDisplayWindowLine>)> GetDisplaySettingsAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<IEthernetSettings> GetEthernetSettingsAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<IEventLog> GetEventLogAsync(Action<int> progressUpdate) => throw new NotImplementedException();

        /// <inheritdoc/>
        public string? GetFeatureCustomLabel(IEnumerable<DeviceFeature> viewRequiredFeatures) => null;

        /// <inheritdoc/>
        public Task<IGasLibrary> GetGasLibraryAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<IReadOnlyCollection<IHeatingMode>> GetHeatingModesAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<IHistogramFeature?> GetHistogramsAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<ILogDataDownload> GetLogDataInfoAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<ILowFlowCutOff> GetLowFlowCutOffAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<ILowHumidityOperation> GetLowHumidityOperationAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public async Task<IHumidityNoiseReduction> GetHumidityNoiseReductionAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<IAveraging> GetMeasurementAveragingAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<IReadOnlyCollection<IMeasurementInterval>> GetMeasurementIntervalsAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<IMeasurementRange> GetMeasurementRangeAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public IReadOnlyCollection<IMeasurementValue> GetMeasurementValuesForCalibration(DeviceFeature calibrationFeature) => MeasurementValues;

        /// <inheritdoc/>
        public Task<IMediumCorrection> GetMediumCorrectionAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<IModbusMap> GetModbusMapValuesAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<QuaviTra.NetStd.Devices.Features.MultiPointCalibration.IMultiPointCalibration> GetMultiPointCalibrationAsync() => throw new NotImplementedException();

        /// <summary>
        /// Gets the special OmniPort feature.
        /// </summary>
        /// <typeparam name="T">OmniPort feature type as OmniportFeature class or derived.</typeparam>
        /// <returns>OmniPort feature of type OmniportFeature.</returns>
        /// <exception cref="NotSupportedException">Thrown if feature not exists in OmniportER.</exception>
        public async Task<T> GetOmniportFeatureAsync<T>()
                    where T : OmniportFeature
        {
            // HasDeviceFeature<T> looks up the requested type in the OmniportFeatures registry and
            // hands out the matching feature through the out parameter. That instance is the one
            // read from the device and then returned. The lookup is by type, whereas
            // SetOmniportFeatureAsync checks by the DeviceFeature value.
            if (!OmniportFeatures.HasDeviceFeature<T>(out var omniportFeature))
            {
                // A type missing from the registry ends the call with NotSupportedException before
                // any device request is made. This keeps an unsupported feature from turning into
                // traffic on the protocol.
                throw new NotSupportedException($"Feature not supported: {omniportFeature.DeviceFeature}");
            }

            // read data from device if not already done.
            await omniportFeature.ReadFromDeviceAsync(_protocol!, OmniportFeatures.Basic);
            // The read above passes OmniportFeatures.Basic as context. InitFeatureAsync, by
            // contrast, reads the basic feature itself with null context, so the basic feature is
            // expected to be filled by initialization before other features rely on it. The value
            // returned here is the same object the read filled, typed as T.
            return omniportFeature;
        }

        /// <inheritdoc/>
        public Task<IOpticalStatusIndication> GetOpticalStatusIndicationAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<IOutputSimulation> GetOutputSimulationAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<IPressureCompensation?> GetPressureCompensationAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<bool> GetProbeModbusPropertiesAsync(IProbeConfiguration probe, bool checkCommunicationOnly) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<(IProbeSettings, IReadOnlyCollection<IProbeConfiguration>)> GetProbesAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<IStatusInformation> GetProbeStatusInformationAsync(IProbeConfiguration probe) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<IWaterContentParamsAB> GetProbeWaterContentParamsAsync(IProbeConfiguration probe) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<IReadOnlyCollection<IRelayOutputConfiguration>> GetRelayOutputsAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<IMeasurementInterval> GetResponseTimeAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<ISensingElement> GetSensingElementSettingsAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<ISensingElementExchangeCounter?> GetSensingElementExchangeCounterAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<IRefTempAndPressureValue> GetStandardRefValuesAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<IStatusInformation> GetStatusInformationAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<string?> GetUserTextAsync() => Task.FromResult(string.Empty);

        /// <inheritdoc/>
        public Task<IWaterContentParamsAB> GetWaterContentParamsAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<IWorkingPressure> GetWorkingPressureAsync() => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<string> ImportConfigurationAsync(string settingsFile) => throw new NotImplementedException();

        /// <inheritdoc/>
        public bool IsProbeFeatureAvailable(IProbeConfiguration probe, DeviceFeature feature) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task ReadLogDataAsync(string destination, DateTime? fromUTC, DateTime? toUTC, ushort stepWidth, MVCode[] mvCodes, CancellationToken cancellationToken) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetAnalogOutputsAsync(IReadOnlyCollection<IAnalogOutputConfiguration> analogOutputList) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetARCParameterAsync(IAutomaticReCovery arc) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetAutoAdjustment2Async(IAutoAdjustment2 autoAdjustment2) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetAutoAdjustmentBehaviorAsync(IAutoAdjustmentBehavior autoAdjustmentBehavior) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetAutoZeroAsync(IAutoZero autoZero) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetBACnetAsync(IBACnetProperties bacnet) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetCommunicationModeAsync(ICommunicationMode mode) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetCondensationGuardParameterAsync(ICondensationGuard condensationGuard) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetCrossSectionAsync(QuaviTra.NetStd.Devices.Features.VolFlowCrossSection.IVolFlowCrossSection crossSection) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetCustomerInterfaceSettingsAsync(ICustomerInterfaceSettings interfaceSettings) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetCustomModbusMapAsync(ICustomModbusMap modbusMap) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetDifferentialPressureApplicationSettingsAsync(IDifferentialPressureApplications applicationSettings) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetDisplaySettingsAsync(IDisplaySettings displaySettings, IReadOnlyCollection<IDisplayWindowLine> displayWindowLines) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetEthernetSettingsAsync(IEthernetSettings ethernetSettings) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetGasLibraryAsync(IGasLibrary gasLibrary) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetHeatingModesAsync(IReadOnlyCollection<IHeatingMode> heatingModes) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetLowFlowCutOffAsync(ILowFlowCutOff lowFlowCutOff) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetLowHumidityOperationAsync(ILowHumidityOperation lowHumidityOperation) => throw new NotImplementedException();

        /// <inheritdoc/>
        public async Task SetHumidityNoiseReductionAsync(IHumidityNoiseReduction measurementFilter) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetMeasurementAveragingAsync(IAveraging averaging) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetMeasurementIntervalsAsync(IReadOnlyCollection<IMeasurementInterval> measurementIntervals) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetMediumCorrectionAsync(IMediumCorrection mediumCorrection) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetModbusMapValuesAsync(IModbusMap modbusMap) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetMultiPointCalibrationAsync(QuaviTra.NetStd.Devices.Features.MultiPointCalibration.IMultiPointCalibration multiPointCalibration) => throw new NotImplementedException();

        /// <summary>
        /// Change the special OmniPort feature.
        /// </summary>
        /// <typeparam name="T">OmniPort feature type as OmniportFeature class or derived.</typeparam>
        /// <param name="omniportFeature">The changed OmniPort feature.</param>
        /// <returns>Task for async work.</returns>
        public async Task SetOmniportFeatureAsync<T>(T omniportFeature)
                            where T : OmniportFeature
        {
            // Unlike the getter, support is checked here by the feature's DeviceFeature value
            // rather than by its type. The registry's instance is discarded, so the caller's
            // object is what gets written. A caller can therefore pass the object returned by
            // GetOmniportFeatureAsync after changing it, or any other instance whose DeviceFeature
            // is registered.
            if (!OmniportFeatures.HasDeviceFeature(omniportFeature.DeviceFeature, out var _))
            {
                // An unregistered DeviceFeature stops the call before anything is written, so no
                // part of the change reaches the device. The message names the rejected
                // DeviceFeature taken from the caller's object. The write that follows gets only
                // the protocol and not the basic feature that reads use as context.
                throw new NotSupportedException($"Feature not supported: {omniportFeature.DeviceFeature}");
            }

            // write change to device.
            await omniportFeature.WriteToDeviceAsync(_protocol!);
        }

        /// <inheritdoc/>
        public Task SetOpticalStatusIndicationAsync(IOpticalStatusIndication opticalStatusIndication) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetPressureCompensationAsync(IPressureCompensation pressureCompensation) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetProbesAsync(IProbeSettings probeSettings, IReadOnlyCollection<IProbeConfiguration> probeList) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetProbeSimulationAsync(IProbeSimulation probeSimulation) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetProbeWaterContentParamsAsync(IProbeConfiguration probe, IWaterContentParamsAB waterContentParams) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetRelayOutputsAsync(IReadOnlyCollection<IRelayOutputConfiguration> relayOutputList) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetResponseTimeAsync(IMeasurementInterval responseTime) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetSensingElementExchangeCounterAsync(ISensingElementExchangeCounter sensingElementExchangeCounter) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetSensingElementSettingsAsync(ISensingElement sensingElementData) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetStandardRefValuesAsync(IRefTempAndPressureValue standardReferenceValues) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetUserTextAsync(string userText) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetWaterContentParamsAsync(IWaterContentParamsAB waterContentParams) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task SetWorkingPressureAsync(IWorkingPressure workingPressure) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task UpdateFirmwareAsync(IFirmwareUpdateDefinition firmwareUpdate) => throw new NotImplementedException();

        /// <inheritdoc/>
        protected override async ValueTask DisposeAsyncCore()
        {
            // Base class cleanup runs first, while _protocol is still attached, and only
            // afterwards is the protocol detached. Any device work done during the base disposal
            // therefore still has a connection available. Swapping the order would detach the
            // protocol before that work runs.
            await base.DisposeAsyncCore();

            // Dispose of resources
            _protocol?.Detach();

            // Clearing the field after Detach means a second dispose skips Detach, because of the
            // null-conditional call above. It also drops this instance's reference to the
            // protocol. From this point on, the methods that use the field with the null-forgiving
            // operator no longer have a connection to use.
            _protocol = null;
        }

        /// <inheritdoc/>
        protected override async Task InitFeatureAsync(DeviceFeature feature, IDeviceFeatureInitData data)
        {
            // is it a Omniport feature?
            if (OmniportFeatures.HasDeviceFeature(feature, out var omniportFeature))
            {
                // some priority features has additional actions
                if (omniportFeature is OmniportFeatureBasic basicFeature)
                {
                    // Basic feature also provides DisplayFeature like SerialNumber and FirmwareRev
                    await basicFeature.ReadFromDeviceAsync(_protocol!, null);
                    // The basic feature is read here with no context feature. The values that read
                    // produced are then copied into the device-level display properties, starting
                    // with the serial number. Features that are not in the OmniportFeatures
                    // registry skip this whole block and are not marked as initialized here. Other
                    // registered features only get InitFeature with the supplied data and are not
                    // read from the device at this point.
                    SerialNumber = basicFeature.SerialNumber;
                    // FirmwareRev is copied from the same read as SerialNumber and Manufacturer,
                    // and this is the only place the class assigns these three properties. All
                    // three therefore come from one device read, and initializing the basic
                    // feature again would overwrite all three together.
                    FirmwareRev = basicFeature.FirmwareRev;
                    // Manufacturer is assigned only inside this branch, which is why its remarks
                    // say it is set only after a successful read. If ReadFromDeviceAsync throws,
                    // none of these three assignments happen, and InitFeature and
                    // SetFeatureInitDone below are skipped as well. In that case the feature is
                    // not marked as initialized, and Manufacturer keeps its type's default value.
                    Manufacturer = basicFeature.Manufacturer;
                }

                // init feature data without call to device.
                omniportFeature.InitFeature(data);

                // mark feature as initialized.
                SetFeatureInitDone(feature);
            }
        }
    }
}
