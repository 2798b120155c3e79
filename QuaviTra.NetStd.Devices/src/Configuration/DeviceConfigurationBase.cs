/*
 * Supplies a default answer for every device-configuration query, so a concrete device class
 * overrides only what differs. Most feature settings default to null or to empty collections.
 * GetDefaultFeatures turns these settings into the device's feature set: it adds a feature
 * whenever the matching setting is non-null or non-empty, so overriding a setting is enough to
 * switch its feature on. The shared helpers read overridable members, so a subclass's overrides
 * flow into them. These helpers handle bus address ranges, output descriptions and measurement or
 * output filtering. The coded firmware revision is the only mutable state, and it is written
 * through SetFirmwareRev.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using QuaviTra.Downloader.DeviceFirmware;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Authentication;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Features.EventLog;
using QuaviTra.NetStd.Devices.Features.Histograms;
using QuaviTra.NetStd.Devices.Features.MultiPointCalibration;
using QuaviTra.NetStd.Devices.Features.Outputs;
using QuaviTra.NetStd.Devices.Features.ProcessParameters;
using QuaviTra.NetStd.Devices.Features.VolFlowCrossSection;

namespace QuaviTra.NetStd.Devices.Configuration
{
  internal abstract class DeviceConfigurationBase : IDeviceConfiguration
  {
    /// <summary>
    /// Coded revision written by SetFirmwareRev; it stays 0 until that call, so a subclass that
    /// reads it earlier sees zero.
    /// </summary>
    protected uint _firmwareRev;

    /// <summary>
    /// Fallback range for GetBusAddressRange and also the Modbus entry of BusAddressRanges; because
    /// it is static, every instance shares this one object.
    /// </summary>
    protected static readonly Limit<ushort> _defaultBusAddressRange = new(1, 247);
    /// <summary>
    /// Empty bootloader map shared by all instances because it is static; nothing in this class
    /// reads it.
    /// </summary>
    protected static readonly Dictionary<ushort, string> _noBootloader = new();

    public abstract IDictionary<ushort, string> BootloaderHWCode { get; }
    public abstract string ModelText { get; }

    /// <summary>
    /// Built once per instance by the initializer, so repeated reads return the same dictionary:
    /// current 0–20 and voltage 0–10.
    /// </summary>
    public virtual IReadOnlyDictionary<AnalogOutputMode, Limit<float>> AnalogOutLimit { get; } = new Dictionary<AnalogOutputMode, Limit<float>>
    {
      { AnalogOutputMode.Current, new Limit<float>(0.0f, 20.0f) },
      { AnalogOutputMode.Voltage, new Limit<float>(0.0f, 10.0f) }
    };
    public virtual AnalogOutOverride AnalogOutOverrides => null;
    public virtual IAnalogOutputFallback AnalogOutputFallback => null;
    /// <summary>
    /// The error-indication bounds go one unit past AnalogOutLimit: 21 instead of 20 for current,
    /// 11 instead of 10 for voltage.
    /// </summary>
    public virtual IReadOnlyDictionary<AnalogOutputMode, Limit<float>> AnalogOutputErrorIndicationLimit { get; } = new Dictionary<AnalogOutputMode, Limit<float>>
    {
      { AnalogOutputMode.Current, new Limit<float>(0.0f, 21.0f) },
      { AnalogOutputMode.Voltage, new Limit<float>(0.0f, 11.0f) }
    };
    /// <summary>
    /// Expression-bodied, so each read returns a new empty dictionary; the same holds for the other
    /// =&gt; members below that return new collections.
    /// </summary>
    public virtual IReadOnlyDictionary<MVClass, AsicAdjustment> AsicAdjustments => new Dictionary<MVClass, AsicAdjustment>();
    public virtual AutomaticReCovery AutomaticReCovery => null;
    public virtual AutoAdjustment2 AutoAdjustment2 => null;
    public virtual AutoAdjustmentBehavior AutoAdjustmentBehavior => null;
    public virtual AutoZero AutoZeroSettings => null;
    public virtual Averaging Averaging => null;
    public virtual bool CalibrationDoNotSendPreCondition => false;
    public virtual string CalibrationWarningMessage => null;
    public virtual HashSet<MVCode> CheckNanForAvailability => new();
    public virtual CondensationGuard CondensationGuard => null;
    /// <summary>
    /// Built once per instance. PROFIBUS starts at 0 while the other protocols start at 1, and a
    /// protocol missing from this map falls back to the default range in GetBusAddressRange.
    /// </summary>
    public virtual Dictionary<BusProtocolType, Limit<ushort>> BusAddressRanges { get; } = new()
    {
      { BusProtocolType.Modbus, _defaultBusAddressRange },
      { BusProtocolType.CANopen, new Limit<ushort>(1, 127) },
      { BusProtocolType.PROFIBUS, new Limit<ushort>(0, 127) },
      { BusProtocolType.ModBus_TCP, new Limit<ushort>(1, 247) },
    };
    public virtual IEECmdConverters CmdConverters => null;
    /// <summary>
    /// An empty list here also keeps CustomerInterfaceSettings out of GetDefaultFeatures.
    /// </summary>
    public virtual IReadOnlyCollection<int> ComBaudRates => [];
    /// <summary>
    /// Labels default to the plain number text, so a rate of 9600 is labelled "9600"; the map is
    /// empty when ComBaudRates is empty.
    /// </summary>
    public virtual IReadOnlyDictionary<int, string> ComBaudLabels => ComBaudRates.ToDictionary(x => x, x => x.ToString());
    public virtual IReadOnlyCollection<int> ComDataBits => [8];
    public virtual bool ComDoNotUpdatePortSettings => false;
    public virtual IReadOnlyCollection<Parity> ComParites => [Parity.Even, Parity.None, Parity.Odd];
    public virtual IReadOnlyCollection<StopBits> ComStopBits => [StopBits.One, StopBits.Two];
    public virtual CommunicationModeFeature CommunicationMode => null;
    public virtual IReadOnlyCollection<IConfigurationUpdateInternal> ConfigurationUpdates => [];
    public virtual IReadOnlyCollection<IConfigurationUpdateSilent> ConfigurationUpdatesSilent => [];
    public virtual BusProtocolType CustomerBusProtocol => BusProtocolType.Modbus;
    public virtual CustomModbusMap CustomModbusMap => null;
    public virtual IReadOnlyDictionary<MVCode, Limit<double>> DefaultMVCodeRanges => new Dictionary<MVCode, Limit<double>>();
    /// <summary>
    /// Recomputed on every read: it calls GetDefaultFeatures, which reads every feature property
    /// and calls GetFactoryResetItems each time.
    /// </summary>
    public virtual HashSet<DeviceFeature> DefaultFeatures => GetDefaultFeatures();

    public virtual string DeviceWarning => null;
    public virtual DifferentialPressureApplications DifferentialPressureApplicationSettings => null;
    public virtual Dictionary<MVCode, int[]> DisplayAvailablePrecisions => new();
    public virtual bool DisplayEnableBackLightSwitch => true;
    public virtual bool DisplayEnableBackLightBrightness => true;
    public virtual bool DisplayLineDisabling => true;
    public virtual bool DisplayLinesReadOnly => false;
    public virtual IReadOnlyCollection<DisplayOrientation> DisplayOrientations => [];
    public virtual IReadOnlyCollection<DisplayMode> DisplayModes => [];
    public virtual IReadOnlyDictionary<ApplicationId, IReadOnlyCollection<DisplayMode>> DisplayModeLimitedByApplication => new Dictionary<ApplicationId, IReadOnlyCollection<DisplayMode>>();
    public virtual bool DisplayModeOffSupported => true;
    public virtual IReadOnlyDictionary<ApplicationId, MVCode[]> DisplayMVCodesLimitedByApplication => new Dictionary<ApplicationId, MVCode[]>();
    public virtual bool EnableAnalogOutputModeSelection => false;
    public virtual IReadOnlyDictionary<DeviceFeature, string> FeatureCustomLabel => new Dictionary<DeviceFeature, string>();
    public virtual HashSet<MVClass> ForceSoftwareMVLimits => [];
    public virtual IReadOnlyCollection<HeatingMode> HeatingModes => [];
    public virtual bool InterpretAnalogOutMinAsErrorIndicationOff => false;
    public virtual IReadOnlyCollection<MVCode> LimitMeasurands => [];
    public virtual IReadOnlyCollection<MVCode> LimitOutputMVCodes => [];
    public virtual LowFlowCutOff LowFlowCutOff => null;
    public virtual LowHumidityOperation LowHumidityOperation => null;
    public virtual IReadOnlyCollection<MVClass> MainMeasurands => [];
    public virtual int MaxNumberOfLiveMeasurements => 3;
    public virtual HumidityNoiseReduction MeasurementFilter => null;
    public virtual IReadOnlyCollection<MeasurementIntervalFeature> MeasurementIntervals => [];
    public virtual MediumCorrection MediumCorrection => null;
    public virtual GasLibrary GasLibrary => null;
    public virtual MeasurementRange MeasurementRange => null;
    public virtual IReadOnlyCollection<MeasurementVariant> MeasurementVariants => [];
    public virtual ModbusMap ModbusMap => null;
    public virtual IReadOnlyDictionary<ConfigurableMode, byte> ModeConfIndex => new Dictionary<ConfigurableMode, byte>();
    public virtual ushort? ModelCode => null;
    public virtual MultiPointCalibrationFeature MultiPointCalibration => null;
    public virtual OpticalStatusIndication OpticalStatusIndication => null;
    public virtual IReadOnlyDictionary<int, string> OutputDescriptionResource => new Dictionary<int, string>();
    public virtual IReadOnlyDictionary<byte, byte> OutputIsCombinedWith => new Dictionary<byte, byte>();
    public virtual bool OutputMeasurementRangeReadOnly => false;
    /// <summary>
    /// Not virtual and never assigned here, so these two texts are null on every instance.
    /// </summary>
    public string OutputMeasurementRangeMinReadOnlyText { get; }
    public string OutputMeasurementRangeMaxReadOnlyText { get; }
    public virtual bool OutputMinMaxReadOnly => false;
    public virtual bool OutputMinMaxHideInfo => false;
    public virtual bool OutputsNeedDifferentMeasurands => false;
    public virtual OutputSimulation OutputSimulation => null;
    public virtual bool OutputSupportsConstValueOutputOverride => true;
    public virtual PressureCompensation PressureCompensation => null;
    public virtual RangeBar RangeBarSettings => null;
    public virtual ResponseTimeFeature ResponseTime => null;
    public virtual SensingElement SensingElement => null;
    public virtual SensingElementExchangeCounter SensingElementExchangeCounter => null;
    public virtual SelfAdjustments SelfAdjustments => null;
    /// <summary>
    /// The only feature object with a non-null default, built once per instance; GetDefaultFeatures
    /// does not consult it.
    /// </summary>
    public virtual SlaveFirmwareVersions SlaveFirmwareVersions { get; } = new SlaveFirmwareVersionsFromHWCode();
    public virtual SlaveSerialNumbers SlaveSerialNumbers => null;
    public virtual StatusInformation StatusInformation => null;
    public virtual bool ShareAnalogOutputMode => false;
    public virtual bool ShareAnalogOutputMeasurandUnit => false;
    public virtual bool ShareAnalogOutputUnitSystem => false;
    public virtual bool SuppressDisplaySettings => false;
    public virtual StandardRefTempAndPressureValue StdRefTempAndPressure => null;
    public virtual VolFlowCrossSection VolFlowCrossSection => null;
    public virtual int? SoftwareConfigurationJumperPos => null;
    public virtual WaterContentParamsAB WaterContentParams => null;
    public virtual WorkingPressure WorkingPressure => null;
    public virtual EthernetSettings EthernetSettings => null;
    public virtual EventLogFeature EventLog => null;
    public virtual HistogramFeature Histogram => null;
    public virtual LogDataDownload LogData => null;

    /// <summary>
    /// The default allows every feature for every role set, including an empty one.
    /// </summary>
    public virtual bool CheckRoles(DeviceFeature feature, HashSet<PCS10Role> roles)
    {
      return true;
    }

    /// <summary>
    /// Example: CANopen gives 1–127, and a protocol with no entry in BusAddressRanges gives 1–247.
    /// </summary>
    public Limit<ushort> GetBusAddressRange(BusProtocolType protocolType)
      => BusAddressRanges.TryGetValue(protocolType, out var limit) ? limit : _defaultBusAddressRange;

    public virtual string GetCustomDeviceName(IEnumerable<MVCode> supportedMeasurands) => null;

    /// <summary>
    /// Builds a new list on each call, with the custom Modbus map item before the standard
    /// reference item; GetDefaultFeatures uses the count to decide on FactorySettings.
    /// </summary>
    public virtual IReadOnlyCollection<IFactoryResetItem> GetFactoryResetItems()
    {
      var retVal = new List<IFactoryResetItem>();

      if (CustomModbusMap != null)
        retVal.Add(new DeviceFeatureResetItem(CustomModbusMap));

      if (StdRefTempAndPressure != null)
        retVal.Add(StdRefTempAndPressure.FactoryReset);

      return retVal;
    }

    /// <summary>
    /// An inner join keeps each measurement whose measurand is in LimitMeasurands, in the original
    /// order; a measurand listed twice yields its measurement twice. With no limits, the input list
    /// instance itself is returned.
    /// </summary>
    public virtual List<MeasurementValue> GetLimitedMeasurands(List<MeasurementValue> availableMeasurements)
      => LimitMeasurands.Count > 0
        ? availableMeasurements.Join(LimitMeasurands,
                                     x => x.DataPoint.Measurand,
                                     y => y,
                                     (x, y) => x).ToList()
        : availableMeasurements;

    /// <summary>
    /// The filter is lazy and re-reads LimitOutputMVCodes during enumeration; with no limits, the
    /// input sequence is returned unchanged.
    /// </summary>
    public virtual IEnumerable<IDataPointConfiguration> GetLimitedOutputDatapoints(IEnumerable<IDataPointConfiguration> availableDataPoints)
      => LimitOutputMVCodes.Count > 0
        ? availableDataPoints.Where(x => LimitOutputMVCodes.Contains(x.Measurand))
        : availableDataPoints;

    /// <summary>
    /// By default no read-only text is reported: both strings are empty and the flag is false,
    /// whatever the inputs.
    /// </summary>
    public virtual void GetMeasurementRangeReadOnlyText(MVCode measurand, float minRange, float maxRange, out string minReadOnlyText, out string maxReadOnlyText, out bool readOnlyMeasurandClassText)
    {
      minReadOnlyText = string.Empty;
      maxReadOnlyText = string.Empty;
      readOnlyMeasurandClassText = false;
    }

    /// <summary>
    /// Uses the resource mapped to id if there is one; otherwise it uses the default resource
    /// together with id. Either way the concrete subclass name is passed, not the base class name.
    /// </summary>
    public string GetOutputDescription(string defaultResourceName, int id)
      => OutputDescriptionResource.TryGetValue(id, out var resource)
        ? Globals.GetLocalizedString(resource, GetType().Name)
        : Globals.GetLocalizedString(defaultResourceName, GetType().Name, id);

    /// <summary>
    /// By default the range is always checked and no warning is given, whatever probeDiscovery is.
    /// </summary>
    public virtual void GetOutputMeasurementRangeCheck(bool probeDiscovery, out CheckOutputMeasurementRangeMode mode, out string warningText)
    {
      mode = CheckOutputMeasurementRangeMode.Check;
      warningText = string.Empty;
    }

    public virtual IReadOnlyCollection<IMeasurementValue> LimitMeasurementValuesForCalibration(DeviceFeature calibrationFeature, IReadOnlyCollection<IMeasurementValue> unlimited)
      => unlimited;

    public virtual IReadOnlyCollection<byte> RequestOutputIds(IEnumerable<MVCode> supportedMeasurands)
      => [];

    /// <summary>
    /// Packs the three parts into _firmwareRev through VersionFormat; a later call overwrites the
    /// earlier value.
    /// </summary>
    public void SetFirmwareRev(byte major, byte minor, byte rev)
      => _firmwareRev = VersionFormat.BuildFirmwareVersionCoded(major, minor, rev);

    public virtual Task SetOptionalDeviceVariantAsync(IEE31Protocol ee31) => Task.CompletedTask;

    /// <summary>
    /// Each setting that is non-null, or each collection that is non-empty, adds its feature; being
    /// a set, the result does not depend on the order of checks.
    /// </summary>
    private HashSet<DeviceFeature> GetDefaultFeatures()
    {
      HashSet<DeviceFeature> ret = [];

      if (SensingElement != null)
        ret.Add(DeviceFeature.SensingElement);

      if (SensingElementExchangeCounter != null)
        ret.Add(DeviceFeature.SensingElementExchangeCounter);

      // Calls the virtual GetFactoryResetItems, so an override that adds items also switches
      // FactorySettings on.
      if (GetFactoryResetItems().Count > 0)
        ret.Add(DeviceFeature.FactorySettings);

      if (WorkingPressure != null)
        ret.Add(DeviceFeature.WorkingPressure);

      if (HeatingModes.Count > 0)
        ret.Add(DeviceFeature.HeatingModeSettings);

      if (CommunicationMode != null)
        ret.Add(DeviceFeature.CommunicationMode);

      if (MeasurementIntervals.Count > 0)
        ret.Add(DeviceFeature.MeasurementInterval);

      if (MeasurementRange != null)
        ret.Add(DeviceFeature.MeasurementRange);

      if (WaterContentParams != null)
        ret.Add(DeviceFeature.WaterContentParams);

      if (PressureCompensation != null)
        ret.Add(DeviceFeature.PressureCompensation);

      if (Averaging != null)
        ret.Add(DeviceFeature.Averaging);

      if (ComBaudRates.Count > 0)
        ret.Add(DeviceFeature.CustomerInterfaceSettings);

      if (LowFlowCutOff != null)
        ret.Add(DeviceFeature.LowFlowCutOff);

      if (LowHumidityOperation != null)
        ret.Add(DeviceFeature.LowHumidityOperation);

      if (StdRefTempAndPressure != null)
        ret.Add(DeviceFeature.StandardReferenceValues);

      if (VolFlowCrossSection != null)
        ret.Add(DeviceFeature.VolFlowCrossSection);

      if (OpticalStatusIndication != null)
        ret.Add(DeviceFeature.OpticalStatusIndication);

      if (OutputSimulation != null)
        ret.Add(DeviceFeature.OutputSimulation);

      if (EventLog != null)
        ret.Add(DeviceFeature.EventLog);

      if (Histogram != null)
        ret.Add(DeviceFeature.Histogram);

      if (LogData != null)
        ret.Add(DeviceFeature.LogDataDownload);

      if (ResponseTime != null)
        ret.Add(DeviceFeature.ResponseTime);

      if (DifferentialPressureApplicationSettings != null)
        ret.Add(DeviceFeature.DifferentialPressureApplications);

      // Exactly one of StatusInformation and DeviceErrors is always present in the result.
      if (StatusInformation != null)
        ret.Add(DeviceFeature.StatusInformation);
      else
        ret.Add(DeviceFeature.DeviceErrors);

      if (ModbusMap != null)
        ret.Add(DeviceFeature.ModbusMap);

      if (CustomModbusMap != null)
        ret.Add(DeviceFeature.CustomModbusMap);

      if (MultiPointCalibration != null)
        ret.Add(DeviceFeature.MultiPointCalibration);

      if (AutomaticReCovery != null)
        ret.Add(DeviceFeature.ARC);

      if (CondensationGuard != null)
        ret.Add(DeviceFeature.CondensationGuard);

      if (MediumCorrection != null)
        ret.Add(DeviceFeature.MediumCorrection);

      if (GasLibrary != null)
        ret.Add(DeviceFeature.GasLibrary);

      if (AutoAdjustmentBehavior != null)
        ret.Add(DeviceFeature.AutoAdjustmentBehavior);

      if (AutoAdjustment2 != null)
        ret.Add(DeviceFeature.AutoAdjustment2);

      return ret;
    }
  }
}
