using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Devices.Authentication;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features.Outputs;
using QuaviTra.NetStd.Devices.Features.ProcessParameters;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Features
{
    /// <summary>
    /// Source of a constant analog output value.
    /// </summary>
    public enum AnalogConstValueType
    {
        /// <summary>
        /// No constant value; the output follows the measurement.
        /// </summary>
        None = 0,
        Measurement = 1,
        AnalogValue = 2,
    }

    /// <summary>
    /// Defines the different both analog output units.
    /// Value set to match the list order of the analog outputs section on the screen.
    /// Must not change these values - GUI depends on them.
    /// </summary>
    public enum AnalogOutputMode : byte
    {
        /// <summary>
        /// Stored as a byte; the numeric values double as list indexes in the UI.
        /// </summary>
        Current = 0,
        Voltage = 1,
    }

    /// <summary>
    /// Enumerates application ids.
    /// </summary>
    public enum ApplicationId : byte
    {
        /// <summary>
        /// Values are single bits (1, 2, 4, 8, 16), so they can be combined in a byte mask even
        /// though the enum is not marked Flags.
        /// </summary>
        DifferentialPressure = 0x01,
        VolumeFlowRate = 0x02,
        AirVelocity = 0x04,
        FilterMonitoring = 0x08,
        LevelIndicator = 0x10,
        // Names other device families give to the ids: Measure is the first application of the
        // humidity transmitters.
        Measure = 0x01,
        DFStandardVolumeFlow = 0x20,
        DFMasssFlow = 0x21,
        Humidity = 0x22,
        HumidityMeasureTemperatureAndBarometricPressure = 0x23,
        MeasureHeatTraceParameter = 0x24,
        VoltageAndCurrentMeasurand = 0x25,
    }

    /// <summary>
    /// Modes for checking the measurement range of an output.
    /// </summary>
    [Flags]
    public enum CheckOutputMeasurementRangeMode
    {
        /// <summary>
        /// Flags: Check | Warn = 3 runs the check and also shows a warning.
        /// </summary>
        None = 0,
        Check = 1,
        Warn = 2,
    }

    /// <summary>
    /// Communication modes for the connected transmitter.
    /// Value must the be the numeric both i2c modes supported by the transmitter (see Transmitter specification).
    /// </summary>
    public enum CommunicationMode
    {
        /// <summary>
        /// Values are implicit (0, 1, 2), so reordering the members changes the numbers.
        /// </summary>
        Analogue,
        BACnet,
        Modbus,
    }

    /// <summary>
    /// List of features that are connected to the device
    /// </summary>
    public enum DeviceFeature
    {
        /// <summary>
        /// Members have implicit sequential values; add new ones only at the end so stored or
        /// serialized numbers keep their meaning.
        /// </summary>
        Basic,
        UserText,
        Probes,
        AnalogOutputs,
        AnalogOutputInformation,
        RelayOutputs,
        DisplayLines,
        FirmwareUpdate,
        CustomerCalibration,
        CustomerCalibrationOffsetOnly,
        FactorySettings,
        CustomerInterfaceSettings,
        HeatingModeSettings,
        WorkingPressure,
        SensingElement,
        LiveValues,
        ImportExport,
        ModbusMap,
        ProbeSimulation,
        CommunicationMode,
        MeasurementInterval,
        WaterContentParams,
        PressureCompensation,
        Averaging,
        LowFlowCutOff,
        StandardReferenceValues,
        OpticalStatusIndication,
        EthernetSettings,
        LogDataDownload,
        CustomModbusMap,
        ResponseTime,
        DifferentialPressureApplications,
        AutoZero,
        StatusInformation,
        EventLog,
        Histogram,
        MultiPointCalibration,
        OutputSimulation,
        ARC,
        CondensationGuard,
        MediumCorrection,
        GasLibrary,
        I2CConstantCurrentHeater,
        I2CChangeMeasurementMode,
        I2CChangeMeasurementComplexMode,
        Mcp2221MeasurementMode,
        Mcp2221SensorSettings,
        BaseStationTransmitters,
        BaseStationProbes,
        BaseStationConnectedDevices,
        CsvDataLogging,
        MeasurementRange,
        DeviceErrors,
        VolFlowCrossSection,
        CustomerCalibrationOnePoint,
        CustomerCalibrationTwoPoints,
        AutoAdjustmentBehavior,
        OmniportOilDatabase,
        OmniportDataCollecting,
        OmniportFirmwareUpdate,
        AutoAdjustment2,
        SensingElementExchangeCounter,
        HumidityNoiseReduction,
        LowHumidityOperation,
    }

    /// <summary>
    /// Heating types
    /// </summary>
    internal enum HeatingType
    {
        /// <summary>
        /// Explicit values 5 and 6; do not renumber.
        /// </summary>
        Probe = 5,
        Sensor = 6,
    }

    /// <summary>
    /// Analog output types
    /// </summary>
    public interface IAnalogOutputConfiguration : IOutputConfigurationBase<float, AnalogOutputMode>, IReadOnlyConfiguration, ISelectableDataPoint
    {
        /// <summary>
        /// Hides the base members with the same name so they can be read and written through this
        /// interface.
        /// </summary>
        new float AnalogOutMax { get; set; }

        new float AnalogOutMin { get; set; }

        bool AnalogOutMinMaxReadOnly { get; }

        bool AnalogOutMinMaxHideInfo { get; }

        /// <summary>
        /// Null means no override is active.
        /// </summary>
        float? AnalogOutOverride { get; set; }

        new IReadOnlyDictionary<AnalogOutputMode, Limit<float>> AnalogOutLimit { get; }

        /// <summary>
        /// The output this one is combined with, if any.
        /// </summary>
        IAnalogOutputConfiguration CombinedAnalogOutput { get; }

        AnalogConstValueType ConstantOutput { get; set; }

        /// <summary>
        /// Calculated value if ConstantOutput != Measurement
        /// </summary>
        float ConstantOutputValue { get; set; }

        /// <summary>
        /// Hides the base error limits, keyed by output mode.
        /// </summary>
        new IReadOnlyDictionary<AnalogOutputMode, Limit<float>> ErrorIndicationLimit { get; }

        bool SupportsConstValueOutput { get; }
        bool SupportsAnalogOutOverride { get; }
    }

    public interface IApplicationAreaCrossSection
    {
        /// <summary>
        /// Cross-section area in square metres.
        /// </summary>
        float AreaCrossSectionM2 { get; set; }
    }

    public interface IApplicationFilterValues
    {
        /// <summary>
        /// Filter pressure values in pascals, one for a new filter and one at which the filter
        /// needs changing.
        /// </summary>
        float FilterChangeValuePa { get; set; }
        float FilterNewValuePa { get; set; }
    }

    public interface IApplicationKFactor
    {
        float KFactor { get; set; }
    }

    public interface IApplicationMediumDensity
    {
        float MediumDensity { get; set; }
    }

    public interface IApplicationMediumDensityWithStdConditions : IApplicationMediumDensity
    {
        bool StandardConditions { get; set; }
        float StandardMediumDensity { get; }
    }

    public interface IAutoAdjustment2
    {
        TimeSpan CycleTime { get; set; }
        Limit<TimeSpan> CycleTimeLimit { get; }
        TimeSpan FreezeTime { get; set; }
        Limit<TimeSpan> FreezeTimeLimit { get; }
    }

    public interface IAutoAdjustmentBehavior
    {
        string HelpText { get; }
        string LabelTitle { get; }
        string LabelTrue { get; }
        string LabelFalse { get; }
        bool SwitchState { get; set; }
    }

    public interface IAutoZero
    {
        bool IsEnabled { get; set; }
        /// <summary>
        /// Interval to set, kept within IntervalLimit.
        /// </summary>
        uint Interval { get; set; }
        Limit<uint> IntervalLimit { get; }
    }

    public interface IAutomaticReCovery
    {
        TimeSpan Interval { get; set; }
        Limit<TimeSpan> IntervalLimit { get; }
        TimeSpan BakeOutHoldTime { get; set; }
        Limit<TimeSpan> BakeOutHoldTimeLimit { get; }
        TimeSpan FreezeTime { get; set; }
        Limit<TimeSpan> FreezeTimeLimit { get; }
        /// <summary>
        /// Setting this requests an immediate recovery run.
        /// </summary>
        bool TriggerNow { get; set; }
        bool TriggerAtPowerOn { get; set; }
        bool TriggerAtInterval { get; set; }
    }

    public interface IAveraging
    {
        ILabeledValue<int>[] AvailableSettings { get; }
        int Nr { get; set; }
        /// <summary>
        /// Settable, unlike most limits in these interfaces.
        /// </summary>
        Limit<int> NrLimit { get; set; }
    }

    public interface IBACnetProperties : IReadOnlyConfiguration
    {
        uint DeviceID { get; set; }
    }

    /// <summary>
    /// Interface to access the calibration data.
    /// </summary>
    public interface ICalibrationData : ICloneable
    {
        /// <summary>
        /// Used measurand of the calibration.
        /// </summary>
        MVCode CalibrationMVCode { get; }

        /// <summary>
        /// DataPointConfiguration of the Calibration input probe.
        /// </summary>
        IDataPointConfiguration DataPoint { get; }

        /// <summary>
        /// UTC time of the calibration, or null, if calibration date is unknown (ee892, ee973)
        /// </summary>
        DateTime? Timestamp { get; }

        /// <summary>
        /// Read calibrated offset value.
        /// </summary>
        double Offset { get; }

        /// <summary>
        /// Read calibrated gain value.
        /// </summary>
        double Gain { get; }

        /// <summary>
        /// Reference value for Lower calibration point.
        /// </summary>
        double LowerPt { get; }

        /// <summary>
        /// Reference value for Upper calibration point.
        /// </summary>
        double UpperPt { get; }

        /// <summary>
        /// Null means the reference value is not shown.
        /// </summary>
        double? RefLowForDisplay { get; }

        double? RefHighForDisplay { get; }

        string OptionalWarningMessage { get; }

        bool HideInfo { get; }
    }

    public interface ICalibrationInfo
    {
        string Name { get; }
        DateTime? Timestamp { get; }
    }

    public interface ICommunicationMode
    {
        IReadOnlyCollection<CommunicationMode> AvailableModes { get; }
        CommunicationMode SelectedMode { get; set; }
    }

    public interface ICondensationGuard
    {
        bool Enabled { get; set; }
        Limit<float> SetPointLimit { get; }
        float SetPointRH { get; set; }
        TimeSpan Interval { get; set; }

        /// <summary>
        /// Use Null if updates from the DevKit interval should be disabled
        /// </summary>
        bool? IntervalDisabled { get; set; }

        Limit<TimeSpan> IntervalLimit { get; }
    }

    public interface ICustomModbusMap
    {
        IReadOnlyCollection<ModbusMapEntry> AvailableEntries { get; }
        /// <summary>
        /// Mutable; should hold at most MaxEntries entries.
        /// </summary>
        IList<ModbusMapEntry> ConfiguredEntries { get; }
        int MaxEntries { get; }
        ushort RegisterStartAddress { get; }
    }

    /// <summary>
    /// This interface is internal.
    /// </summary>
    internal interface IDeviceFeature
    {
        DeviceFeature Type { get; }
        /// <summary>
        /// Writes the feature settings to the device; extra data for the read or write travels in
        /// the optional arguments.
        /// </summary>
        Task ReadFromDeviceAsync( IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData );
        Task WriteToDeviceAsync( IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData );
    }

    public interface IDeviceFeatureInitData
    {
        DeviceFeature FeatureType { get; }
    }

    /// <summary>
    /// Additional interface for features that are optional
    /// </summary>
    internal interface IDeviceFeatureOptional : IDeviceFeature
    {
        /// <summary>
        /// Asks the device whether this optional feature exists.
        /// </summary>
        Task<bool> IsAvailable( IEE31Protocol ee31 );
    }

    /// <summary>
    /// Additional interface for device features that can be reset in DevKit
    /// </summary>
    internal interface IDeviceFeatureResetable : IDeviceFeatureOptional, IDeviceFeature
    {
        /// <summary>
        /// Diplayed text for the reset command
        /// </summary>
        string LabelResourceKey { get; }

        /// <summary>
        /// Resets the device feature
        /// </summary>
        Task ResetAsync( IEE31Protocol ee31 );
    }

    /// <summary>
    /// Additional interface for device features that need reboot after writing to (e.g. error pos)
    /// </summary>
    internal interface IDeviceFeatureWithReboot : IDeviceFeature
    {
        /// <summary>
        /// When true, call RebootAsync after writing so the new settings take effect.
        /// </summary>
        bool NeedsReboot { get; }
        Task RebootAsync( IEE31Protocol ee31 );
    }

    public interface IDifferentialPressureApplication
    {
        ApplicationId Id { get; }
    }

    public interface IDifferentialPressureApplications
    {
        IReadOnlyCollection<IDifferentialPressureApplication> AvailableApplications { get; }
        IDifferentialPressureApplication SelectedApplication { get; set; }
    }

    public interface IDisplaySettings
    {
        /// <summary>
        /// The nullable settings use null for a value the device does not report.
        /// </summary>
        bool? Active { get; set; }
        ushort? AlternationIntervalMs { get; set; }
        IReadOnlyCollection<DisplayMode> AvailableModes { get; }
        IReadOnlyCollection<DisplayOrientation> AvailableOrientations { get; }
        /// <summary>
        /// Enable the backlight of the display
        /// </summary>
        bool? Backlight { get; set; }

        /// <summary>
        /// Brightness as a percentage, so 0 to 100.
        /// </summary>
        byte? BrightnessPct { get; set; }

        byte? ContrastPct { get; set; }

        DisplaySettingsI2c DisplaySettingsI2c { get; }

        /// <summary>
        /// Flag for the display style for precisions.
        /// True available precision are viewable via callback
        /// False all precisions available for monitoring data only
        /// </summary>
        bool HasAvailablePrecisions { get; }

        /// <summary>
        /// Null means the orientation is not known or not supported.
        /// </summary>
        DisplayOrientation? Orientation { get; set; }

        DisplayMode? Mode { get; set; }

        /// <summary>
        /// Returns true if the selected DisplayMode Supports the KF Range Bar
        /// </summary>
        bool RangeBarSettingsAvailableByMode { get; }

        IRangeBarSettings RangeBarSettings { get; }

        /// <summary>
        /// Indicates if disabling of one display line should suppressed.
        /// This is for ee973 which requires one always active line.
        /// </summary>
        bool SupportsLineDisabling { get; }

        /// <summary>
        /// Datapoint level precisions for dynamic content
        /// </summary>
        /// <param name="measurand"></param>
        /// <returns>Valid modes to choose from or  null if all modes are selectable.</returns>
        int[] GetAvailablePrecisions( MVCode measurand );
    }

    public interface IDisplayWindowLine : ISelectableDataPoint, IReadOnlyConfiguration
    {
        /// <summary>
        /// On some devices one line must stay enabled; see SupportsLineDisabling.
        /// </summary>
        bool Enabled { get; set; }

        byte Precision { get; set; }

        /// <summary>
        /// This user interface property will be linked to RangeBar,RangeBar2 and RangeBar3.
        /// MVCode of these properties will be this Property's MVCode.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage( "Design", "CA1065:Do not raise exceptions in unexpected locations", Justification = "Will be not supported in the near future" )]
        IRangeBarLimits RangeBarLimits { get; }
    }

    public interface IEthernetSettings
    {
        bool DynamicIP { get; }

        /// <summary>
        /// Address settings, used when DynamicIP is false.
        /// </summary>
        IPAddress IPv4 { get; set; }

        IPAddress SubnetMask { get; set; }

        IPAddress Gateway { get; set; }

        IPAddress DNSServer { get; set; }
    }

    public interface IHeatingMode
    {
        /// <summary>
        /// Label of the Heating Mode
        /// </summary>
        string Name { get; }

        bool Switch { get; set; }
    }

    public interface IHumidityNoiseReduction
    {
        bool Active { get; set; }
    }

    public interface ILogDataDownload
    {
        event EventHandler<int> UpdateProgressEvent;

        /// <summary>
        /// Each measurand paired with whether it is selected for download.
        /// </summary>
        IReadOnlyCollection<(MVCode Measurand, bool IsMainMeasurand)> AvailableMeasurands { get; set; }

        /// <summary>
        /// Interval between logged samples, in seconds.
        /// </summary>
        uint SamplingRateSec { get; }

        /// <summary>
        /// Memory Usage in Percent
        /// </summary>
        int MemoryUsagePercent { get; }

        /// <summary>
        /// time stamp of oldest sample
        /// </summary>
        DateTime OldestSampleUTC { get; }

        /// <summary>
        /// time stamp of youngest sample
        /// </summary>
        DateTime YoungestSampleUTC { get; }
    }

    public interface ILowFlowCutOff
    {
        /// <summary>
        /// True: LowFlow On
        /// False: LowFlow off
        /// Null: unknown LowFlow state
        /// </summary>
        bool? State { get; set; }

        /// <summary>
        /// Volume flow limit for low's flow cut off
        /// </summary>
        ISelectableUnitValue SwitchOff { get; }

        /// <summary>
        /// Hysteresis applied around the SwitchOff value.
        /// </summary>
        ISelectableUnitValue Hysteresis { get; }
    }

    public interface ILowHumidityOperation
    {
        bool Enabled { get; set; }
    }

    /// <summary>
    /// Interfaces to access the setting of the modified/overridden measurand parameter
    /// This interface interacts with UI Elements in the User Application
    /// </summary>
    public interface IMeasurandOverride : ISelectableUnitValue, INotifyPropertyChanged
    {
        /// <summary>
        /// If not Null this text will be display with a static background color (white)
        /// for the measure in a text box in the GUI.
        /// Null = display the value
        /// </summary>
        string Info { get; }

        /// <summary>
        /// USE THIS INTERFACE only for read only information.
        /// For editable ValueUnits use DataPointConfiguration (e.g. Display lines, MRAO)
        /// MvCode of the measure
        /// </summary>
        MVCode Measurand { get; }

        /// <summary>
        /// 0-based id of the ValueUnit, inside the owning DataPointConfiguration
        /// Number of ValueUnits is determined by DataPointConfiguration.Channel
        /// </summary>
        internal int ValueIndex { get; }
    }

    public interface IMeasurementInterval
    {
        string Label { get; }
        string Unit { get; }
        double Value { get; set; }

        Limit<double> ValueLimit { get; }
    }

    /// <summary>
    /// Interface to with access for text of measurement range label for status information application
    /// </summary>
    public interface IMeasurementRange
    {
        string Label { get; }
        string Range { get; }
    }

    /// <summary>
    /// Interface to access a live measurement value for the UI
    /// </summary>
    public interface IMeasurementValue : INotifyPropertyChanged
    {
        double AvgValue { get; }

        double CurrentValue { get; }

        bool HasAvgReset { get; }

        bool HasMinMaxReset { get; }

        IDataPointConfiguration DataPoint { get; }

        double MaxValue { get; }

        double MinValue { get; }

        /// <summary>
        /// If true, the device provides no live values for this measurand.
        /// </summary>
        bool SuppressLiveValueWarning { get; }

        MVCode Unit { get; }

        double WarningMax { get; }

        double WarningMin { get; }

        /// <summary>
        /// Number of decimal places used for display.
        /// </summary>
        int ViewPrecision { get; set; }

        /// <summary>
        /// Resets the running average; HasAvgReset tells whether this is supported.
        /// </summary>
        Task ResetAvg();

        Task ResetMinMax();
    }

    public interface IModbusMap
    {
        IReadOnlyCollection<IModbusMapValue> Values { get; }
    }

    public interface IModbusMapValue
    {
        ushort RegisterNumber { get; }
        MVCode Code { get; }
        /// <summary>
        /// Register value limits on upper 16 bit register word. Valid values are 0-65535
        /// </summary>
        Limit<float> ValueLimits { get; }
        /// <summary>
        /// Value kept within ValueLimits.
        /// </summary>
        float Value { get; set; }
    }

    public interface IOpticalStatusIndication
    {
        bool State { get; set; }

        IReadOnlyCollection<IOpticalStatusIndicationRange> ModeRanges { get; }

        /// <summary>
        /// Restores the range values to their defaults.
        /// </summary>
        void ResetValues();
    }

    public interface IOpticalStatusIndicationRange : ISelectableUnit, INotifyPropertyChanged
    {
        float Lower { get; set; }

        float Upper { get; set; }

        Limit<float> ValueLimit { get; }
    }

    /// <summary>
    /// Interface for outputs, should be implemented by AnalogOutputConfiguration and RelayOutputConfiguration.
    /// </summary>
    /// <typeparam name="TErrorIndicator">TErrorIndicator float for AnalogOut or bool for RelayOut</typeparam>
    /// <typeparam name="TMode">TMode being AnalogOutputMode for AnalogOut or RelayOutputMode for RelayOut</typeparam>
    public interface IOutputConfigurationBase<TErrorIndicator, TMode> : IReadOnlyConfiguration, ISelectableDataPoint
    {
        /// <summary>
        /// Flags value; None means the range is not checked.
        /// </summary>
        CheckOutputMeasurementRangeMode CheckMeasurementRangeMode { get; }

        string Description { get; }
        /// <summary>
        /// ErrorIndicationValue holds a float level for analog outputs and a bool state for relay
        /// outputs.
        /// </summary>
        bool ErrorIndication { get; set; }

        TErrorIndicator ErrorIndicationValue { get; set; }

        /// <summary>
        /// Enabled only for Read Only Class "Read only mode" or "Read only" toggle switch
        /// </summary>
        bool MeasurementRangeReadOnly { get; }

        /// <summary>
        /// If MeasurementRangeReadOnly is true, this is the right text to display
        /// </summary>
        string MeasurementRangeMaxReadOnlyText { get; }

        /// <summary>
        /// If MeasurementRangeReadOnly is true, this is the left text to display
        /// </summary>
        string MeasurementRangeMinReadOnlyText { get; }

        /// <summary>
        /// Overwrite ReadOnly texts
        /// </summary>
        bool MeasurementRangeReadOnlyShowText { get; }

        float MeasurementRangeMax { get; set; }

        float MeasurementRangeMin { get; set; }

        /// <summary>
        /// Output settings check warning. May be null if no warning to display.
        /// Set MeasurementRangeMax and Min to valid values before checking.
        /// </summary>
        string MeasurementRangeWarningText { get; }

        TMode Mode { get; set; }

        /// <summary>
        /// Warning text shown when the mode has to be changed with a hardware jumper.
        /// </summary>
        string ModeChangeJumperWarningText { get; }

        /// <summary>
        /// The other output whose measurand must differ from this one, if any.
        /// </summary>
        IOutputConfigurationBase<TErrorIndicator, TMode> OutputNeedsDifferentMeasurand { get; }

        byte PortId { get; }

        /// <summary>
        /// For WPF Window means to hide Measurement Range Min/Max when the outputs should always have the same measurand.
        /// So when true, Min/Max shouldn't be shown in the UI.
        /// </summary>
        bool ReadOnlyMeasurandClassText { get; }

        /// <summary>
        /// Share mode of analog output configuration with other outputs that are not combined with another output.
        /// This can be used by GUI to configure ShareAnalogOutputMode for other outputs.
        /// Same means possible or required, e.g. ee87x Temperature Out 1 needs to be ee87x humidty out 1 and vice versa.
        /// </summary>
        bool ShareMode { get; }

        /// <summary>
        /// With ee87x we can change the mode (Current / Voltage) of outputs 1 & 2 by software, 3 & 4 by jumpers.
        /// </summary>
        [JsonIgnore]
        bool SupportsChangeMode { get; }

        bool SupportsErrorIndication { get; }

        /// <summary>
        /// Returns the data point of the other output when this output shares its measurand or unit
        /// system.
        /// </summary>
        IDataPointConfiguration GetDataPointOfSharedMeasurandOrUnitSystem( IOutputConfigurationBase<TErrorIndicator, TMode> other );
    }
}
