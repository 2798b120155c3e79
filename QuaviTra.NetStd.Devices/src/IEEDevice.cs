/*
 * Defines the public contract for one connected device: identity and firmware data, feature
 * objects, change events, and asynchronous Get and Set calls grouped by setting area. Most
 * settings come in pairs, where a Get method returns an object and the matching Set method takes
 * an object of the same type. Features are set up through InitFeaturesAsync and can be checked
 * with IsFeatureAvailable and IsFeatureInitialized. Authentication, calibration, configuration
 * import and export, log reading and firmware updates are also part of the contract.
 */
using QuaviTra.Downloader.DeviceFirmware;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.Authentication;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Configuration;
using QuaviTra.NetStd.Devices.CsvLogging;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Features.EventLog;
using QuaviTra.NetStd.Devices.Features.Histograms;
using QuaviTra.NetStd.Devices.Features.MultiPointCalibration;
using QuaviTra.NetStd.Devices.Features.ProcessParameters;
using QuaviTra.NetStd.Devices.Features.VolFlowCrossSection;
using QuaviTra.NetStd.Devices.I2C.Features.Heating;
using QuaviTra.NetStd.Devices.I2C.Features.MeasurementMode;
using QuaviTra.NetStd.Devices.MCP2221.Features.MeasurementModes;
using QuaviTra.NetStd.Devices.MCP2221.Features.SensorSettings;
using QuaviTra.NetStd.Devices.Omniport.Features;
using QuaviTra.NetStd.Devices.Ethernet.Features.ConnectedDevices;
using QuaviTra.NetStd.Devices.Ethernet.Features.Probes;
using QuaviTra.NetStd.Devices.Ethernet.Features.Transmitters;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using QuaviTra.NetStd.Communication;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using System.Globalization;

namespace QuaviTra.NetStd.Devices
{
    /// <summary>
    /// Implementers must provide PropertyChanged as well as both Dispose and DisposeAsync, so a
    /// caller can release the device either way.
    /// </summary>
    public interface IEEDevice : INotifyPropertyChanged, IAsyncDisposable, IDisposable
    {
        /// <summary>
        /// The payload is a named tuple holding the port settings before and after the change, so a
        /// handler can compare the two.
        /// </summary>
        event EventHandler<(ComPortSettings connImplSet, ComPortSettings connImplSetUpdated)> ComPortSettingsChangedEvent;

        event EventHandler<bool> CsvLoggingChangedEvent;
        /// <summary>
        /// Subscribers receive the Exception object itself as the event argument.
        /// </summary>
        event EventHandler<Exception> DeviceException;

        event EventHandler<FeatureProgress> InitFeatureProgress;

        /// <summary>
        /// Raised with the DeviceFeature the event refers to, so a handler can tell which feature
        /// is affected.
        /// </summary>
        event EventHandler<DeviceFeature> InvalidateFeatureEvent;
        /// <summary>
        /// Carries the probe configurations as a read-only collection, the same element type that
        /// GetProbesAsync and SetProbesAsync use.
        /// </summary>
        event EventHandler<IReadOnlyCollection<IProbeConfiguration>> ProbeListChangedEvent;
        
        event EventHandler<string> UserTextChangedEvent;

        IReadOnlyCollection<ICalibrationData> CustomerCalibration { get; }
        bool CustomerCalibrationPointTypeSelectionAvailable { get; }
        IReadOnlyCollection<IConfigurationUpdate> ConfigurationUpdates { get; }
        BusProtocolType DefaultBusProtocol { get; }
        string DeviceName { get; }
        string DeviceWarning { get; }
        /// <summary>
        /// This is a plain integer, and the interface does not say whether a higher or a lower
        /// value goes first.
        /// </summary>
        int DisposePriority { get; }
        IReadOnlyCollection<IFactoryResetItem> FactorySettings { get; }
        IReadOnlyCollection<IFirmwareUpdateDefinition> FirmwareUpdatesAvailable { get; }
        /// <summary>
        /// The explicit public modifier changes nothing, because interface members are public by
        /// default.
        /// </summary>
        public FirmwareInfo FirmwareRev { get; }
        IReadOnlyCollection<ILabeledValue> FirmwareRevSlaves { get; }
        ushort HWCode { get; }

        bool IsBootloader { get; }
        bool IsNetwork { get; }

        int MaxNrOfDisplayedMeasurements { get; }
        IReadOnlyCollection<IMeasurementValue> MeasurementValues { get; }
        string ModelText { get; }
        bool ProbeListUpdateEnabled { get; set; }
        IProbeSimulation ProbeSimulationSettings { get; }
        /// <summary>
        /// Nullable, so the property can report a third state besides on and off.
        /// </summary>
        bool? SensorDiscoveryOn { get; }
        ILabeledValue SerialNumber { get; }
        IReadOnlyCollection<ILabeledValue> SerialNumberSlaves { get; }
        /// <summary>
        /// Also nullable, which gives a third state besides enabled and disabled.
        /// </summary>
        bool? SoftwareConfigJumperEnabled { get; }
        string UniqueID { get; }
        /// <summary>
        /// One of the few settable properties here, together with ProbeListUpdateEnabled.
        /// </summary>
        SIUSUnit UnitSystem { get; set; }

        // Features
        IConstantCurrentHeatingFeature ConstantCurrentHeating { get; }
        IMeasurementModeFeature MeasurementMode { get; }
        IMeasurementModeComplexFeature MeasurementModeComplex { get; }
        IMeasurementModesFeature Mcp2221MeasurementModes { get; }
        ISensorSettingsFeature Mcp2221SensorSettings { get; }

        // Features Ethernet, Base
        IBaseStationProbesFeature BaseStationProbes { get; }
        /// <summary>
        /// These base-station features sit beside the Ethernet-related feature interfaces named in
        /// the using list.
        /// </summary>
        IBaseStationTransmittersFeature BaseStationTransmitters { get; }
        IBaseStationConnectedDevicesFeature BaseStationConnectedDevices { get; }

        /// <summary>
        /// Takes an IFactoryResetItem, which is the same element type listed in FactorySettings.
        /// </summary>
        Task ApplyFactorySettingsAsync(IFactoryResetItem factoryResetItem);

        /// <summary>
        /// Password-based sign-in at an AuthLevel. The overload that follows is synchronous and
        /// takes a set of PCS10Role values instead of a password.
        /// </summary>
        Task AuthenticateAsync(AuthLevel authLevel, string authPwd);

        /// <summary>
        /// Authenticate a general device, set communication to user level otherwise to admin level
        /// </summary>
        /// <param name="roles">Limits the desired or required roles</param>
        void Authenticate(HashSet<PCS10Role> roles);

        /// <summary>
        /// Takes the level along with the old and the new password.
        /// </summary>
        Task ChangeAuthAsync(AuthLevel authLevel, string authPwdOld, string authPwdNew);
        /// <summary>
        /// Works alongside CustomerCalibrationSetPointAsync, which takes the same calibration type
        /// and data plus a reference value.
        /// </summary>
        Task CustomerCalibrationInitAsync(CalibrationType calibrationType, ICalibrationData calibrationData);

        /// <summary>
        /// When omitted, currentPoint defaults to 1 and calibrationPointType defaults to Auto.
        /// </summary>
        Task<CalibrationResult> CustomerCalibrationSetPointAsync(CalibrationType calibrationType,
            ICalibrationData calibrationData, double referenceValue, int currentPoint = 1,
            CalibrationPointType calibrationPointType = CalibrationPointType.Auto);

        /// <summary>
        /// Takes a target file and an overwrite flag, and returns a string result.
        /// </summary>
        Task<string> ExportConfigurationAsync(string settingsFile, bool overwrite);

        Task<IReadOnlyCollection<IAnalogOutputConfiguration>> GetAnalogOutputsAsync();

        Task<IAutomaticReCovery> GetARCParameterAsync();

        Task<ICondensationGuard> GetCondensationGuardParameterAsync();

        Task<IAutoZero> GetAutoZeroAsync();

        Task<IAutoAdjustment2> GetAutoAdjustment2Async();
        Task<IAutoAdjustmentBehavior> GetAutoAdjustmentBehaviorAsync();

        Task<IBACnetProperties> GetBACnetAsync();

        Task<IReadOnlyCollection<ICalibrationInfo>> GetCalibrationInfoAsync();
        Task<ICommunicationMode> GetCommunicationModeAsync();
        Task<IVolFlowCrossSection> GetCrossSectionAsync();
        /// <summary>
        /// Synchronous, unlike most getters here, while its setter
        /// SetCustomerInterfaceSettingsAsync is asynchronous.
        /// </summary>
        ICustomerInterfaceSettings GetCustomerInterfaceSettings();

        Task<ICustomModbusMap> GetCustomModbusMapAsync();
        Task<IReadOnlyCollection<IDeviceError>> GetDeviceErrorsAsync();

        Task<IDifferentialPressureApplications> GetDifferentialPressureApplicationSettingsAsync();
        /// <summary>
        /// Returns display settings and displayed lines together as a named tuple.
        /// SetDisplaySettingsAsync takes the same two parts back as separate arguments.
        /// </summary>
        Task<(IDisplaySettings displaySettings, IReadOnlyCollection<IDisplayWindowLine> displayedLines)> GetDisplaySettingsAsync();
        Task<IEthernetSettings> GetEthernetSettingsAsync();
        /// <summary>
        /// The caller supplies a callback that receives int values while the event log is fetched.
        /// </summary>
        Task<IEventLog> GetEventLogAsync(Action<int> progressUpdate);

        /// <summary>
        /// Synchronous: takes the features a view requires and returns a single label string.
        /// </summary>
        string GetFeatureCustomLabel(IEnumerable<DeviceFeature> viewRequiredFeatures);

        Task<IGasLibrary> GetGasLibraryAsync();

        Task<IReadOnlyCollection<IHeatingMode>> GetHeatingModesAsync();

        Task<IHistogramFeature> GetHistogramsAsync();

        Task<IHumidityNoiseReduction> GetHumidityNoiseReductionAsync();
        Task<ILogDataDownload> GetLogDataInfoAsync();
        Task<ILowFlowCutOff> GetLowFlowCutOffAsync();
        Task<ILowHumidityOperation> GetLowHumidityOperationAsync();
        Task<IAveraging> GetMeasurementAveragingAsync();
        Task<IReadOnlyCollection<IMeasurementInterval>> GetMeasurementIntervalsAsync();
        Task<IMediumCorrection> GetMediumCorrectionAsync();
        Task<IMeasurementRange> GetMeasurementRangeAsync();

        /// <summary>
        /// Synchronous, and public only in an explicit sense. It selects measurement values by a
        /// calibration DeviceFeature.
        /// </summary>
        public IReadOnlyCollection<IMeasurementValue> GetMeasurementValuesForCalibration(
            DeviceFeature calibrationFeature);

        Task<IModbusMap> GetModbusMapValuesAsync();

        Task<IMultiPointCalibration> GetMultiPointCalibrationAsync();

        /// <summary>
        /// Generic over any OmniportFeature subtype that the caller picks as T.
        /// SetOmniportFeatureAsync accepts the same type back.
        /// </summary>
        Task<T> GetOmniportFeatureAsync<T>()
            where T : OmniportFeature;

        Task<IOpticalStatusIndication> GetOpticalStatusIndicationAsync();

        Task<IOutputSimulation> GetOutputSimulationAsync();

        Task<IPressureCompensation> GetPressureCompensationAsync();

        /// <summary>
        /// Both parts of the tuple are nullable, so a caller must handle the case where either one
        /// is missing.
        /// </summary>
        Task<(IProbeSettings? probeSettings, IReadOnlyCollection<IProbeConfiguration>? probeList)> GetProbesAsync();
        /// <summary>
        /// Returns a nullable result for the given probe, so null must be handled.
        /// </summary>
        Task<IStatusInformation?> GetProbeStatusInformationAsync(IProbeConfiguration probe);

        /// <summary>
        /// Per-probe counterpart of GetWaterContentParamsAsync. Both return a nullable
        /// IWaterContentParamsAB.
        /// </summary>
        Task<IWaterContentParamsAB?> GetProbeWaterContentParamsAsync(IProbeConfiguration probe);

        /// <summary>
        /// Read probe properties of the requested probe
        /// </summary>
        /// <param name="probe">Probe to be checked</param>
        /// <param name="checkCommunicationOnly">Check communication only, no settings are retrieved</param>
        Task<bool> GetProbeModbusPropertiesAsync(IProbeConfiguration probe, bool checkCommunicationOnly);

        Task<IReadOnlyCollection<IRelayOutputConfiguration>> GetRelayOutputsAsync();

        Task<IMeasurementInterval> GetResponseTimeAsync();

        Task<ISensingElementExchangeCounter> GetSensingElementExchangeCounterAsync();

        /// <summary>
        /// The result is nullable, unlike most getters in this interface.
        /// </summary>
        Task<ISensingElement?> GetSensingElementSettingsAsync();

        Task<IRefTempAndPressureValue?> GetStandardRefValuesAsync();

        Task<IStatusInformation> GetStatusInformationAsync();

        Task<string> GetUserTextAsync();

        Task<IWaterContentParamsAB?> GetWaterContentParamsAsync();

        Task<IWorkingPressure> GetWorkingPressureAsync();

        /// <summary>
        /// Counterpart of ExportConfigurationAsync: it takes only the settings file and returns a
        /// string result.
        /// </summary>
        Task<string> ImportConfigurationAsync(string settingsFile);

        /// <summary>
        /// Synchronous check of a feature on one probe, next to the device-wide IsFeatureAvailable.
        /// </summary>
        bool IsProbeFeatureAvailable(IProbeConfiguration probe, DeviceFeature feature);
        /// <summary>
        /// There are two overloads. This one carries init data for each feature, while the params
        /// overload takes bare DeviceFeature values, including none at all.
        /// </summary>
        Task InitFeaturesAsync(IReadOnlyCollection<IDeviceFeatureInitData> features);
        Task InitFeaturesAsync(params DeviceFeature[] features);
        /// <summary>
        /// The availability and initialization queries are synchronous and answer one DeviceFeature
        /// at a time.
        /// </summary>
        bool IsFeatureAvailable(DeviceFeature feature);
        bool IsFeatureInitialized(DeviceFeature feature);

        /// <summary>
        /// Both time bounds are nullable. The call also takes a step width, the MV codes to read
        /// and a CancellationToken.
        /// </summary>
        Task ReadLogDataAsync(string destination, DateTime? fromUTC, DateTime? toUTC, ushort stepWidth
            , MVCode[] mvCodes, CancellationToken cancellationToken);

        Task SetAnalogOutputsAsync(IReadOnlyCollection<IAnalogOutputConfiguration> analogOutputList);

        Task SetARCParameterAsync(IAutomaticReCovery arc);

        Task SetCondensationGuardParameterAsync(ICondensationGuard condensationGuard);

        Task SetRelayOutputsAsync(IReadOnlyCollection<IRelayOutputConfiguration> relayOutputList);

        Task SetDifferentialPressureApplicationSettingsAsync(IDifferentialPressureApplications applicationSettings);

        Task SetAutoZeroAsync(IAutoZero autoZero);

        Task SetAutoAdjustment2Async(IAutoAdjustment2 autoAdjustment);

        Task SetAutoAdjustmentBehaviorAsync(IAutoAdjustmentBehavior autoAdjustmentBehavior);
        Task SetBACnetAsync(IBACnetProperties bacnet);
        /// <summary>
        /// Synchronous, unlike the other setters, and takes a CultureInfo.
        /// </summary>
        void SetCulture(CultureInfo cultureInfo);

        Task SetCommunicationModeAsync(ICommunicationMode mode);
        Task SetCrossSectionAsync(IVolFlowCrossSection crossSection);

        Task SetCustomModbusMapAsync(ICustomModbusMap modbusMap);
        Task SetCustomerInterfaceSettingsAsync(ICustomerInterfaceSettings interfaceSettings);

        /// <summary>
        /// The parameters mirror the named tuple returned by GetDisplaySettingsAsync.
        /// </summary>
        Task SetDisplaySettingsAsync(IDisplaySettings displaySettings
            , IReadOnlyCollection<IDisplayWindowLine> displayWindowLines);
        Task SetEthernetSettingsAsync(IEthernetSettings ethernetSettings);
        Task SetGasLibraryAsync(IGasLibrary gasLibrary);

        Task SetHeatingModesAsync(IReadOnlyCollection<IHeatingMode> heatingModes);

        Task SetHumidityNoiseReductionAsync(IHumidityNoiseReduction humidityNoiseReduction);

        Task SetLowFlowCutOffAsync(ILowFlowCutOff lowFlowCutOff);

        Task SetLowHumidityOperationAsync(ILowHumidityOperation lowHumidityOperation);

        Task SetMeasurementIntervalsAsync(IReadOnlyCollection<IMeasurementInterval> measurementIntervals);

        Task SetMeasurementAveragingAsync(IAveraging averaging);
        Task SetMediumCorrectionAsync(IMediumCorrection mediumCorrection);

        Task SetModbusMapValuesAsync(IModbusMap modbusMap);
        Task SetMultiPointCalibrationAsync(IMultiPointCalibration multiPointCalibration);

        /// <summary>
        /// Same generic constraint as GetOmniportFeatureAsync, so any OmniportFeature subtype can
        /// be written back.
        /// </summary>
        Task SetOmniportFeatureAsync<T>(T omniportFeature)
            where T : OmniportFeature;

        Task SetOpticalStatusIndicationAsync(IOpticalStatusIndication opticalStatusIndication);

        Task SetPressureCompensationAsync(IPressureCompensation pressureCompensation);

        /// <summary>
        /// Takes the same two parts that GetProbesAsync returns, but neither is nullable here.
        /// </summary>
        Task SetProbesAsync(IProbeSettings probeSettings, IReadOnlyCollection<IProbeConfiguration> probeList);

        Task SetProbeSimulationAsync(IProbeSimulation probeSimulation);

        Task SetProbeWaterContentParamsAsync(IProbeConfiguration probe, IWaterContentParamsAB waterContentParams);
        Task SetResponseTimeAsync(IMeasurementInterval responseTime);
        Task SetSensingElementExchangeCounterAsync(ISensingElementExchangeCounter sensingElementExchangeCounter);
        Task SetSensingElementSettingsAsync(ISensingElement sensingElementData);
        Task SetStandardRefValuesAsync(IRefTempAndPressureValue standardReferenceValues);

        Task SetUserTextAsync(string userText);

        Task SetWaterContentParamsAsync(IWaterContentParamsAB waterContentParams);
        Task SetWorkingPressureAsync(IWorkingPressure workingPressure);
        /// <summary>
        /// Synchronous, unlike the asynchronous InitFeaturesAsync overloads.
        /// </summary>
        void UnInitialize();
        Task UpdateFirmwareAsync(IFirmwareUpdateDefinition firmwareUpdate);
        /// <summary>
        /// Paired with GetDataLogging, which returns a bool and passes the file path out through an
        /// out parameter.
        /// </summary>
        void SetDataLogging(bool enable, string filePath, CsvSettings settings);
        bool GetDataLogging(out string filePath);
    }
}
