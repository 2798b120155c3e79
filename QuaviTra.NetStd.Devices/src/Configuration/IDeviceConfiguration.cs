using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Authentication;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Features.Outputs;

namespace QuaviTra.NetStd.Devices.Configuration
{
    /// <summary>
    /// Interface for all special configurations
    /// </summary>
    internal interface IDeviceConfiguration
    {
        /// <summary>
        /// In this dictionary you can Override the default limit for a given measurand. Only those should be included in the Dict, which differ from the default. 
        /// If there is no entry for a given measurand, the default limit will be used for user info.
        /// </summary>
        IReadOnlyDictionary<AnalogOutputMode, Limit<float>> AnalogOutLimit { get; }

        /// <summary>
        /// Per-device override settings for analog outputs; implementations supply these in place
        /// of the defaults.
        /// </summary>
        AnalogOutOverride AnalogOutOverrides { get; }

        IAnalogOutputFallback AnalogOutputFallback { get; }

        /// <summary>
        /// In this dictionary you can Override the default error indication limit for a given measurand. Only those should be included in the Dict, which differ from the default.
        /// If there is no entry for a given measurand, the default limit will be used for user info.
        /// </summary>
        IReadOnlyDictionary<AnalogOutputMode, Limit<float>> AnalogOutputErrorIndicationLimit { get; }

        /// <summary>
        /// There are 3 adjustments on asic level hard coded for the transmitter.display, ee972 and ee973.
        /// </summary>
        IReadOnlyDictionary<MVClass, AsicAdjustment> AsicAdjustments { get; }

        AutomaticReCovery AutomaticReCovery { get; }

        /// <summary>
        /// Placeholder for all devices that require a special configuration to list available measurements.
        /// </summary>
        /// <param name="supportedMeasurands">All currently available measurands from any of the probes</param>
        /// <returns>List of remaining measurands after applying the special configuration</returns>
        IReadOnlyCollection<byte> RequestOutputIds( IEnumerable<MVCode> supportedMeasurands );

        /// <summary>
        /// Placeholder for all devices that require a special configuration to list available analog Outputs.
        /// </summary>
        /// <param name="supportedMeasurands">All currently available measurands from any of the probes</param>
        /// <returns>List of remaining AnalogOutputs after applying the special configuration</returns>
        IEnumerable<IDataPointConfiguration> GetLimitedOutputDatapoints( IEnumerable<IDataPointConfiguration> supportedMeasurands );

        /// <summary>
        /// Placeholder for all devices that require a special configuration to list available measurements on the Live-Tab.
        /// </summary>
        /// <param name="availableMeasurements">All currently configured measurements</param>
        /// <returns>List of remaining measurements on the Live-Tab after applying the special configuration</returns>
        List<MeasurementValue> GetLimitedMeasurands( List<MeasurementValue> availableMeasurements );

        /// <summary>
        /// Placeholder for all devices that require a special configuration to list available measurements for calibration.
        /// </summary>
        /// <param name="calibrationFeature">Calibration feature the measurements are limited for</param>
        /// <param name="unlimited">All currently configured measurements</param>
        /// <returns>List of remaining measurements after applying the special configuration</returns>
        IReadOnlyCollection<IMeasurementValue> LimitMeasurementValuesForCalibration( DeviceFeature calibrationFeature, IReadOnlyCollection<IMeasurementValue> unlimited );

        AutoAdjustment2 AutoAdjustment2 { get; }

        AutoAdjustmentBehavior AutoAdjustmentBehavior { get; }

        AutoZero AutoZeroSettings { get; }

        Averaging Averaging { get; }

        /// <summary>
        /// Keyed by a 16-bit hardware code read in the bootloader; the string is the text
        /// associated with that code.
        /// </summary>
        IDictionary<ushort, string> BootloaderHWCode { get; }

        bool CalibrationDoNotSendPreCondition { get; }

        string CalibrationWarningMessage { get; }

        /// <summary>
        /// Measurands listed here are checked for NaN to decide whether they count as available.
        /// </summary>
        HashSet<MVCode> CheckNanForAvailability { get; }

        CondensationGuard CondensationGuard { get; }

        /// <summary>
        /// Converters used to turn raw command data into values for this device.
        /// </summary>
        QuaviTra.NetStd.Communication.Protocol.Commands.IEECmdConverters CmdConverters { get; }

        /// <summary>
        /// Baud rates offered for the serial port; ComBaudLabels may give display text for some of
        /// them.
        /// </summary>
        IReadOnlyCollection<int> ComBaudRates { get; }

        IReadOnlyDictionary<int, string> ComBaudLabels { get; }

        IReadOnlyCollection<int> ComDataBits { get; }

        /// <summary>
        /// When true, the serial port settings are left as they are rather than updated.
        /// </summary>
        bool ComDoNotUpdatePortSettings { get; }

        IReadOnlyCollection<System.IO.Ports.Parity> ComParites { get; }

        IReadOnlyCollection<System.IO.Ports.StopBits> ComStopBits { get; }

        CommunicationModeFeature CommunicationMode { get; }

        IReadOnlyCollection<IConfigurationUpdateInternal> ConfigurationUpdates { get; }

        IReadOnlyCollection<IConfigurationUpdateSilent> ConfigurationUpdatesSilent { get; }

        BusProtocolType CustomerBusProtocol { get; }

        CustomModbusMap CustomModbusMap { get; }

        /// <summary>
        /// Default value range per measurand, used when the device supplies no range of its own.
        /// </summary>
        IReadOnlyDictionary<MVCode, Limit<double>> DefaultMVCodeRanges { get; }

        HashSet<DeviceFeature> DefaultFeatures { get; }

        /// <summary>
        /// This String should contain the text which is displayed in the dialog which warns about the possibility that devices that do not work could possibly be connected.
        /// </summary>
        string DeviceWarning { get; }

        DifferentialPressureApplications DifferentialPressureApplicationSettings { get; }

        /// <summary>
        /// Override the the available precisions for all supported measurements.
        /// </summary>
        Dictionary<MVCode, int[]> DisplayAvailablePrecisions { get; }

        /// <summary>
        /// This Flag indicates, that one of the lines on the displayedPage can't be deactivated. At the moment this is needed for ee973.
        /// </summary>
        bool DisplayLineDisabling { get; }


        /// <summary>
        /// Set Display Line to ReadOnly
        /// </summary>
        bool DisplayLinesReadOnly { get; }

        /// <summary>
        /// Hide Display Line Backlight On/Off
        /// </summary>
        bool DisplayEnableBackLightSwitch { get; }

        /// <summary>
        /// Hide Display Line Backlight Brightness
        /// </summary>
        bool DisplayEnableBackLightBrightness { get; }

        IReadOnlyCollection<DisplayOrientation> DisplayOrientations { get; }

        IReadOnlyCollection<DisplayMode> DisplayModes { get; }

        /// <summary>
        /// Restricts the display modes that can be selected while a given application is active.
        /// </summary>
        IReadOnlyDictionary<Features.ApplicationId, IReadOnlyCollection<DisplayMode>> DisplayModeLimitedByApplication { get; }

        bool DisplayModeOffSupported { get; }

        /// <summary>
        /// Restricts the measurands that can be shown on the display while a given application is
        /// active.
        /// </summary>
        IReadOnlyDictionary<Features.ApplicationId, MVCode[]> DisplayMVCodesLimitedByApplication { get; }

        bool EnableAnalogOutputModeSelection { get; }


        EthernetSettings EthernetSettings { get; }

        Features.EventLog.EventLogFeature EventLog { get; }

        IReadOnlyDictionary<DeviceFeature, string> FeatureCustomLabel { get; }

        /// <summary>
        /// For these measurement classes the limits are enforced in software instead of taken from
        /// the device.
        /// </summary>
        HashSet<MVClass> ForceSoftwareMVLimits { get; }

        IReadOnlyCollection<HeatingMode> HeatingModes { get; }

        Features.Histograms.HistogramFeature Histogram { get; }

        /// <summary>
        /// When true, the minimum analog output value is read as "error indication off".
        /// </summary>
        bool InterpretAnalogOutMinAsErrorIndicationOff { get; }

        /// <summary>
        /// If not empty ony this measurands are allowed to be configured - e.g ee973
        /// </summary>
        IReadOnlyCollection<MVCode> LimitMeasurands { get; }

        /// <summary>
        /// If not empty ony this output mvCodes are allowed to be configured e.g. ee975
        /// </summary>
        IReadOnlyCollection<MVCode> LimitOutputMVCodes { get; }

        /// <summary>
        /// Log Data Download
        /// </summary>
        LogDataDownload LogData { get; }

        LowFlowCutOff LowFlowCutOff { get; }

        LowHumidityOperation LowHumidityOperation { get; }

        /// <summary>
        /// List of classes of the measurements that are considered as the main measurements.
        /// </summary>
        IReadOnlyCollection<MVClass> MainMeasurands { get; }

        /// <summary>
        /// Upper bound on how many measurements are shown live at the same time.
        /// </summary>
        int MaxNumberOfLiveMeasurements { get; }

        IReadOnlyCollection<MeasurementIntervalFeature> MeasurementIntervals { get; }
        Features.ProcessParameters.MediumCorrection MediumCorrection { get; }

        Features.ProcessParameters.GasLibrary GasLibrary { get; }

        HumidityNoiseReduction MeasurementFilter { get; }

        MeasurementRange MeasurementRange { get; }

        IReadOnlyCollection<Measurement.MeasurementVariant> MeasurementVariants { get; }

        ModbusMap ModbusMap { get; }

        /// <summary>
        /// Mode Configurator Index, can be different to corresponding memory index.
        /// </summary>
        IReadOnlyDictionary<ConfigurableMode, byte> ModeConfIndex { get; }

        /// <summary>
        /// If not null this will be shown instead of the model with number.
        /// </summary>
        string ModelText { get; }

        /// <summary>
        /// Model Code: If not null, model code read from device will be ignored.
        /// </summary>
        ushort? ModelCode { get; }
        Features.MultiPointCalibration.MultiPointCalibrationFeature MultiPointCalibration { get; }

        OpticalStatusIndication OpticalStatusIndication { get; }

        /// <summary>
        /// Override the output="_Analog{0}_NN_Descr" resource key by another resource key.
        /// This allows e.g. to distinguish ee891 Analog 1 and Analog 2.
        /// </summary>
        IReadOnlyDictionary<int, string> OutputDescriptionResource { get; }

        /// <summary>
        /// OutputId is combined with other analogOut, not available for GUI
        /// key is the output id, value the combined output id
        /// </summary>
        IReadOnlyDictionary<byte, byte> OutputIsCombinedWith { get; }

        /// <summary>
        /// Allow to edit outputs measurement range manually.
        /// </summary>
        bool OutputMeasurementRangeReadOnly { get; }

        /// <summary>
        /// If true force all outputs to use ReadOnly measurement range (ignored for I2C upadte mode)
        /// </summary>
        bool OutputMinMaxReadOnly { get; }

        /// <summary>
        /// Hide output measurement range info labe.
        /// </summary>
        bool OutputMinMaxHideInfo { get; }

        /// <summary>
        /// When true, two outputs must not carry the same measurand.
        /// </summary>
        bool OutputsNeedDifferentMeasurands { get; }

        OutputSimulation OutputSimulation { get; }

        bool OutputSupportsConstValueOutputOverride { get; }

        PressureCompensation PressureCompensation { get; }

        RangeBar RangeBarSettings { get; }

        ResponseTimeFeature ResponseTime { get; }

        SensingElement SensingElement { get; }
        SensingElementExchangeCounter SensingElementExchangeCounter { get; }

        SelfAdjustments SelfAdjustments { get; }

        SlaveFirmwareVersions SlaveFirmwareVersions { get; }

        SlaveSerialNumbers SlaveSerialNumbers { get; }

        /// <summary>
        /// If true, config of all analog output modes synchron to mode of 1st output
        /// </summary>
        bool ShareAnalogOutputMode { get; }

        /// <summary>
        /// If true, config of all analog output measurand units synchron to measurand unit of 1st output
        /// </summary>
        bool ShareAnalogOutputMeasurandUnit { get; }

        /// <summary>
        /// If true, config of all analog output measurand unit system synchron to measurand unit of 1st output
        /// Then changing the measurand of the 1st output changes the unit of all other outputs too
        /// </summary>
        bool ShareAnalogOutputUnitSystem { get; }

        bool SuppressDisplaySettings { get; }

        /// <summary>
        /// Pos of the software configurator jumper or null
        /// </summary>
        int? SoftwareConfigurationJumperPos { get; }
        StatusInformation StatusInformation { get; }

        StandardRefTempAndPressureValue StdRefTempAndPressure { get; }
        Features.VolFlowCrossSection.VolFlowCrossSection VolFlowCrossSection { get; }

        WaterContentParamsAB WaterContentParams { get; }

        WorkingPressure WorkingPressure { get; }

        
        /// <summary>
        /// Check if the relevant PCS10 is authenticalted.
        /// If no authentication is required for the facture returns true.
        /// </summary>
        /// <param name="roles">Set of roles required by the feature</param>
        /// <returns></returns>
        bool CheckRoles( DeviceFeature feature, HashSet<PCS10Role> roles );

        /// <summary>
        /// Valid bus address range for the given protocol, since each protocol allows a different
        /// range.
        /// </summary>
        Limit<ushort> GetBusAddressRange( BusProtocolType protocolType );

        /// <summary>
        /// Returns a device name built from the supported measurands, for devices whose name
        /// depends on them.
        /// </summary>
        string GetCustomDeviceName( IEnumerable<MVCode> supportedMeasurands );
        IReadOnlyCollection<IFactoryResetItem> GetFactoryResetItems();

        /// <summary>
        /// Fills in the read-only texts shown in place of an output's min and max range, and says
        /// whether the measurand class text is shown read-only.
        /// </summary>
        void GetMeasurementRangeReadOnlyText( MVCode measurand, float minRange, float maxRange, out string minReadOnlyText, out string maxReadOnlyText, out bool readOnlyMeasurandClassText );

        string GetOutputDescription( string defaultResourceName, int id );

        /// <summary>
        /// When probeDiscovery is true the check is made during probe discovery; mode may combine
        /// Check and Warn.
        /// </summary>
        void GetOutputMeasurementRangeCheck( bool probeDiscovery, out CheckOutputMeasurementRangeMode mode, out string warningText );

        /// <summary>
        /// Gives the firmware revision to the configuration, so settings that depend on firmware
        /// can adapt to it.
        /// </summary>
        void SetFirmwareRev( byte major, byte minor, byte rev );

        /// <summary>
        /// Queries the device over EE31 to choose an optional variant; call this before reading
        /// variant-dependent settings.
        /// </summary>
        Task SetOptionalDeviceVariantAsync( IEE31Protocol ee31 );
    }

    /// <summary>
    /// Placeholder for all devices that require a special configuration to hide features.
    /// </summary>
    internal interface IHideableFeatures
    {
        /// <summary>
        /// Removes entries from availableFeatures in place, based on a device query and the
        /// supported measurands.
        /// </summary>
        Task HideFeatureAsync( HashSet<DeviceFeature> availableFeatures, IEE31Protocol ee31, IEnumerable<MVCode> supportedMeasurands );
    }
}
