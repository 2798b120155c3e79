/*
 * Implements the device logic shared by EE31 devices, talking to the hardware through an
 * IEE31Protocol built from the transmission layer in the constructor. Each feature is loaded by
 * InitFeatureAsync. The Basic step reads the firmware version, lets the configuration pick its
 * device variant and command converters, drops optional features the device does not report,
 * applies silent configuration updates and starts the timers. Most getters check that their
 * feature was initialized and return the matching object of the device configuration. Setters
 * write that object back through WriteAsync and then mark the feature to be read again. Customer
 * calibration keeps an offset and gain per data point, computes a new straight line from one or
 * two reference points, and hands it to the abstract SetCalibrationDataAsync of the derived device
 * class.
 */
using Microsoft.Extensions.Logging;
using QuaviTra.Downloader;
using QuaviTra.Downloader.DeviceFirmware;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Logging;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.TransmissionLayer;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Configuration;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Features.EventLog;
using QuaviTra.NetStd.Devices.Features.Histograms;
using QuaviTra.NetStd.Devices.Features.MultiPointCalibration;
using QuaviTra.NetStd.Devices.Features.ProcessParameters;
using QuaviTra.NetStd.Devices.Features.VolFlowCrossSection;
using QuaviTra.NetStd.Devices.Omniport.Features;

namespace QuaviTra.NetStd.Devices;

/// <summary>
/// Common implementation of the EE31 devices (with and without configuration). The feature objects
/// of the device configuration are read from the device in InitFeatureAsync, handed out by the
/// getters and written back by the setters.
/// </summary>
/// <typeparam name="TConfig">The type of the device configuration.</typeparam>
internal abstract class EEDeviceBase<TConfig> : FeatureDeviceBase
    where TConfig : class, IDeviceConfiguration
{
    /// <summary>
    /// Static field of a generic class, so there is one logger per closed TConfig type rather than
    /// one for all devices.
    /// </summary>
    private static readonly ILogger Logger = LogManager.GetLogger(nameof(EEDeviceBase<TConfig>));

    /// <summary>
    /// Every device command goes through this protocol object. Its CmdConverters are taken from the
    /// configuration in the constructor and again after InitBasicAsync has let the configuration
    /// choose its variant.
    /// </summary>
    protected readonly IEE31Protocol _protEE31;
    /// <summary>
    /// Null for devices without a configuration; most members use ?. and fall back to defaults in
    /// that case.
    /// </summary>
    protected readonly TConfig _deviceConfig;
    /// <summary>
    /// Guards _MeasurementValues; it is disposed in Dispose(bool).
    /// </summary>
    protected readonly SemaphoreSlim _MeasurementValuesLock = new(1, 1);
    /// <summary>
    /// Live values maintained by the derived classes; MeasurementValues and CreateReadFeatureData
    /// copy it under _MeasurementValuesLock rather than handing it out.
    /// </summary>
    protected List<MeasurementValue> _MeasurementValues = new();
    /// <summary>
    /// Each code is cast to a byte and passed as MVIndexes in the data used to read features.
    /// </summary>
    protected List<MVCode> _measuredValues = new();
    protected List<MVCode> _calculatedValues = new();
    /// <summary>
    /// Cleared at the start of every Basic initialization and filled again by the derived device
    /// classes.
    /// </summary>
    protected readonly List<byte> _analogOutputIds = new();
    /// <summary>
    /// Cleared together with _analogOutputIds in InitBasicAsync.
    /// </summary>
    protected readonly List<byte> _relayOutputIds = new();
    protected ApplicationId _applicationId;

    /// <summary>
    /// Seeded in the constructor with the configuration defaults plus Basic and FirmwareUpdate;
    /// InitBasicAsync removes optional features that the device reports as unavailable.
    /// </summary>
    private readonly HashSet<DeviceFeature> _availableFeatures;
    /// <summary>
    /// Replaced as a whole list whenever calibration data is loaded, so a caller still holding the
    /// list from CustomerCalibration keeps the older entries.
    /// </summary>
    private List<CalibrationData> _calibrationData = new();
    /// <summary>
    /// Null until UpdateDeviceName runs, and also null when there is no configuration; DeviceName
    /// then shows ModelText.
    /// </summary>
    private string _deviceName;
    /// <summary>
    /// Cached copy of the device's user text, set when the UserText feature is read and after each
    /// successful write.
    /// </summary>
    private string _userText = string.Empty;
    /// <summary>
    /// Updated by the firmware updater callback when the device enters or leaves boot mode.
    /// </summary>
    private bool _isBootloader;
    /// <summary>
    /// Filled only by a successful firmware version read in InitBasicAsync; it stays (0, 0, 0)
    /// otherwise and is handed in this form to the firmware downloader.
    /// </summary>
    private (byte major, byte minor, byte revision) _firmwareVersion;

    /// <summary>
    /// Initializes a new instance of the <see cref="EEDeviceBase{TConfig}"/> class.
    /// </summary>
    /// <param name="uniqueID">The unique identifier of the device.</param>
    /// <param name="modelText">The text of the device model.</param>
    /// <param name="serialNumber">The serial number of the device.</param>
    /// <param name="hwCode">The hardware code of the device.</param>
    /// <param name="isBootloader">Flag which indicates the device is in boot mode.</param>
    /// <param name="isNetwork">Flag which indicates the device is a remote (network) device.</param>
    /// <param name="commInterface">The communication interface to use for the device.</param>
    /// <param name="deviceConfig">The device configuration, null for devices without one.</param>
    protected EEDeviceBase(string uniqueID, string modelText, string serialNumber, ushort hwCode, bool isBootloader,
        bool isNetwork, ITransmissionLayer commInterface, TConfig deviceConfig)
    {
        UniqueID = uniqueID;
        ModelText = modelText;
        HWCode = hwCode;
        _isBootloader = isBootloader;
        IsNetwork = isNetwork;
        TransmissionLayer = commInterface;
        _deviceConfig = deviceConfig;
        // The protocol is bound to the communication interface the device was found on.
        _protEE31 = EECommProtocolFactory.GetEE31Protocol(commInterface);
        // Without a configuration the protocol keeps whatever converters the factory gave it.
        if (deviceConfig is not null)
        {
            _protEE31.CmdConverters = deviceConfig.CmdConverters;
        }

        // The serial number is wrapped as a labeled value tied to the configuration, which is null
        // for devices without one.
        SerialNumber = new LabeledValue(deviceConfig) { PropertyName = nameof(SerialNumber), Value = serialNumber };
        // Basic and the firmware update are offered by every EE31 device, the rest comes from the
        // configuration and from what the device reports in Basic.
        _availableFeatures = new HashSet<DeviceFeature>(deviceConfig?.DefaultFeatures ?? [])
        {
            DeviceFeature.Basic,
            DeviceFeature.FirmwareUpdate,
        };
    }

    #region Properties

    /// <summary>
    /// Hands out the internal list itself; it is filled by the calibration features or by
    /// EnsureCalibrationDataAsync.
    /// </summary>
    public IReadOnlyCollection<ICalibrationData> CustomerCalibration => _calibrationData;

    /// <summary>
    /// The points of an adjustment may be chosen as lower or upper point.
    /// </summary>
    public bool CustomerCalibrationPointTypeSelectionAvailable => true;

    /// <summary>
    /// Filled in InitBasicAsync with the updates whose requirement check succeeded; empty before
    /// that and for devices without configuration.
    /// </summary>
    public IReadOnlyCollection<IConfigurationUpdate> ConfigurationUpdates { get; private set; } = [];

    /// <summary>
    /// EE31Slave is used when there is no configuration or it gives no bus protocol; firmware
    /// updates and BACnet use this value.
    /// </summary>
    public BusProtocolType DefaultBusProtocol => _deviceConfig?.CustomerBusProtocol ?? BusProtocolType.EE31Slave;

    public string DeviceName => _deviceName ?? ModelText;

    public string DeviceWarning => _deviceConfig?.DeviceWarning;

    /// <summary>
    /// Built by InitFactorySettingsAsync; empty until the FactorySettings feature has been
    /// initialized.
    /// </summary>
    public IReadOnlyCollection<IFactoryResetItem> FactorySettings { get; private set; } = [];

    /// <summary>
    /// Empty unless InitFirmwareUpdateAsync found updates using a server address and a local
    /// folder.
    /// </summary>
    public IReadOnlyCollection<IFirmwareUpdateDefinition> FirmwareUpdatesAvailable { get; private set; } = [];

    /// <summary>
    /// Replaced only when the firmware version read in InitBasicAsync succeeds.
    /// </summary>
    public FirmwareInfo FirmwareRev { get; private set; } = new();

    /// <summary>
    /// Filled by derived device classes that report their slaves.
    /// </summary>
    public IReadOnlyCollection<ILabeledValue> FirmwareRevSlaves { get; protected set; } = [];

    public ushort HWCode { get; }

    public bool IsBootloader => _isBootloader;

    public bool IsNetwork { get; }

    /// <summary>
    /// Three live measurements are allowed when there is no configuration.
    /// </summary>
    public int MaxNrOfDisplayedMeasurements => _deviceConfig?.MaxNumberOfLiveMeasurements ?? 3;

    /// <summary>
    /// Each read returns a new list, so callers may enumerate it while the live values are being
    /// updated.
    /// </summary>
    public IReadOnlyCollection<IMeasurementValue> MeasurementValues
    {
        get
        {
            lock (_MeasurementValuesLock)
            {
                // The configuration may limit which measurands are shown; without one every live
                // value is returned.
                return (_deviceConfig?.GetLimitedMeasurands(_MeasurementValues) ?? _MeasurementValues).ToList();
            }
        }
    }

    public string ModelText { get; }

    public virtual bool ProbeListUpdateEnabled { get; set; }

    /// <summary>
    /// The base class returns null; derived devices may override it.
    /// </summary>
    public virtual bool? SensorDiscoveryOn => null;

    public ILabeledValue SerialNumber { get; }

    public IReadOnlyCollection<ILabeledValue> SerialNumberSlaves { get; protected set; } = [];

    /// <summary>
    /// Stays null when the configuration names no jumper position, when the jumper read fails, or
    /// when the position is beyond the reported jumpers.
    /// </summary>
    public bool? SoftwareConfigJumperEnabled { get; private set; }

    public string UniqueID { get; }

    /// <summary>
    /// The base class uses this set for its availability checks; it is the same set that
    /// InitBasicAsync trims.
    /// </summary>
    protected override HashSet<DeviceFeature> AvailableFeatures => _availableFeatures;

    protected ITransmissionLayer TransmissionLayer { get; }

    #endregion Properties

    #region Calibration and factory settings

    /// <summary>
    /// Dispatches on the concrete type of the reset item; every branch leaves the affected feature
    /// marked to be read again.
    /// </summary>
    public async Task ApplyFactorySettingsAsync(IFactoryResetItem factoryResetItem)
    {
        // Rejected while an initialization is running, like the other writes.
        ThrowIfInitializing();
        // The items come from FactorySettings, so that feature must have been initialized.
        ThrowIfNotInitialized(DeviceFeature.FactorySettings);

        switch (factoryResetItem)
        {
            // A plain group/element reset of the device; only items that name a feature cause a
            // re-read.
            case FactoryResetItem item:
                (await _protEE31.FactoryResetAsync(new FactoryResetCmdParams(item.Group, item.Element))).ThrowOnFailure();
                // Items without ResetFeature change nothing that this class caches.
                if (item.ResetFeature.HasValue)
                {
                    InvalidateFeature(item.ResetFeature.Value);
                }
                break;
            // Resetting the Modbus map always requires the map to be read again.
            case ModbusMapFactoryResetItem item:
                (await _protEE31.FactoryResetAsync(new FactoryResetCmdParams(item.Group, item.Element))).ThrowOnFailure();
                InvalidateFeature(DeviceFeature.ModbusMap);
                break;
            // The feature object performs its own reset commands.
            case DeviceFeatureResetItem item:
                await item.Feature.ResetAsync(_protEE31);
                InvalidateFeature(item.Feature.Type);
                break;
            // Multi-point tables are cleared through the table object.
            case MultiPointCalibrationTable table:
                await table.ClearTableAsync(_protEE31);
                InvalidateFeature(DeviceFeature.MultiPointCalibration);
                break;
            // Resets one data point's adjustment, see ResetCalibrationAsync.
            case CalibrationFactoryResetItem item:
                await ResetCalibrationAsync(item.CalibrationDataPoint);
                InvalidateFeature(DeviceFeature.CustomerCalibration);
                break;
            // Null and unknown items end here; the label is read with ?. so a null item still
            // gives an ArgumentException.
            default:
                throw new ArgumentException($"Unsupported reset item ({factoryResetItem?.Label})", nameof(factoryResetItem));
        }
    }

    /// <summary>
    /// Prepares one calibration entry before points are set; the calibration type is not used here.
    /// </summary>
    public async Task CustomerCalibrationInitAsync(CalibrationType calibrationType, ICalibrationData calibrationData)
    {
        ThrowIfInitializing();

        // Only CalibrationData entries handed out by this class are accepted.
        var calib = calibrationData as CalibrationData
                    ?? throw new ArgumentException("Unknown calibration data", nameof(calibrationData));
        // Backs up the entry's current values before any point changes it.
        calib.Backup();

        // ASIC adjustments need an init command on the device; the other kinds need nothing more
        // here.
        if (TryGetAsicAdjustment(calib, out var asicAdjustment))
        {
            await asicAdjustment.InitCalibrationAsync(_protEE31);
        }
    }

    /// <summary>
    /// Computes and stores a new straight-line correction for one data point from a reference
    /// value. With currentPoint 1 a lower point only shifts the offset; a later lower point or any
    /// upper point also changes the gain.
    /// </summary>
    public async Task<CalibrationResult> CustomerCalibrationSetPointAsync(CalibrationType calibrationType,
        ICalibrationData calibrationData, double referenceValue, int currentPoint = 1,
        CalibrationPointType calibrationPointType = CalibrationPointType.Auto)
    {
        // Rejected while an initialization is running.
        ThrowIfInitializing();

        var calib = calibrationData as CalibrationData
                    ?? throw new ArgumentException("Unknown calibration data", nameof(calibrationData));

        // Self adjustments take the reference and compute the correction in the device.
        if (calib.SelfAdjustment != null)
        {
            // The SI/US converter is null when there is no configuration or it has no converters.
            return await calib.SelfAdjustment.SetCalibrationDataAsync(_protEE31, _deviceConfig?.CmdConverters?.SIUS,
                new MeasValue(calib.CalibrationMVCode, MVOrigin.Measured, referenceValue));
        }

        // The derived class supplies the value the device currently shows for the data point; null
        // means the read failed.
        var measured = await GetMeasurementValueForCalibrationAsync(calib.DataPoint, calib.CalibrationMVCode);
        // A failed read is reported as a failed calibration, and the entry is left unchanged.
        if (measured == null)
        {
            return new CalibrationResult(false, AppResources.Calibration_Failure);
        }

        // ASIC adjustments compute offset and gain on the device; the result is kept only in the
        // entry and is not written through SetCalibrationDataAsync.
        if (TryGetAsicAdjustment(calib, out var asicAdjustment))
        {
            (calib.Offset, calib.Gain) = await asicAdjustment.SetPointAsync(_protEE31, calibrationType, referenceValue, measured.Value, currentPoint);
            return new CalibrationResult(true, string.Empty);
        }

        // The device shows raw * gain + offset; the raw value is taken back with the correction in
        // force. A lower point moves the line (the second point of two turns it around the upper
        // point), an upper point turns it around the lower point.
        var raw = (measured.Value - calib.Offset) / calib.Gain;
        // Working copies, so the entry is updated only after the device write below has completed.
        var offset = calib.Offset;
        var gain = calib.Gain;
        var lowerPt = calib.LowerPt;
        var upperPt = calib.UpperPt;
        // DefaultOffset always takes the lower branch and only shifts the line, whatever the point
        // type is.
        if (calibrationType == CalibrationType.DefaultOffset || IsLowerPoint(calib, referenceValue, calibrationPointType))
        {
            // The second lower point keeps the upper point fixed; raw equal to UpperPt would
            // divide by zero, so that case only shifts the offset.
            if (calibrationType != CalibrationType.DefaultOffset && currentPoint > 1 && raw != calib.UpperPt)
            {
                // Example: UpperPt 80, gain 1, offset 0 gives refHigh 80. With raw 20 and
                // reference 22 the gain becomes (80 - 22) / (80 - 20) = 0.9667, and the offset
                // below becomes 22 - 20 * 0.9667 = 2.667, so raw 80 still shows 80.
                var refHigh = calib.UpperPt * calib.Gain + calib.Offset;
                gain = (refHigh - referenceValue) / (calib.UpperPt - raw);
            }
            // One lower point keeps the gain. Example: gain 1, raw 50, reference 51 gives offset
            // 1.
            offset = referenceValue - raw * gain;
            lowerPt = raw;
        }
        else
        {
            // An upper point at the lower point's raw value would divide by zero, so it is
            // reported as a failure.
            if (raw == calib.LowerPt)
            {
                return new CalibrationResult(false, AppResources.Calibration_Failure);
            }
            // The line is turned around the lower point, keeping what it shows now. Example:
            // LowerPt 20, gain 1, offset 0 gives refLow 20. With raw 80 and reference 82 the gain
            // is 62 / 60 = 1.0333 and the offset is 20 - 20 * 1.0333 = -0.667, so raw 80 shows 82.
            var refLow = calib.LowerPt * calib.Gain + calib.Offset;
            gain = (referenceValue - refLow) / (raw - calib.LowerPt);
            offset = refLow - calib.LowerPt * gain;
            upperPt = raw;
        }

        // The same timestamp goes to the device and to the entry.
        var now = DateTime.Now;
        // The device takes floats; if this throws, the entry keeps its previous values.
        await SetCalibrationDataAsync(calib.DataPoint, calib.CalibrationMVCode, (float)offset, (float)gain, (float)lowerPt, (float)upperPt, now);
        // The entry is updated only after the device write has completed.
        calib.Offset = offset;
        calib.Gain = gain;
        calib.LowerPt = lowerPt;
        calib.UpperPt = upperPt;
        calib.Timestamp = now;
        return new CalibrationResult(true, string.Empty);
    }

    /// <summary>
    /// Collects calibration info from the single-line adjustments and from every multi-point table.
    /// </summary>
    public async Task<IReadOnlyCollection<ICalibrationInfo>> GetCalibrationInfoAsync()
    {
        var result = new List<ICalibrationInfo>();
        // Checked against all four customer calibration variants.
        if (IsCalibrationAvailable())
        {
            // Loads the data when it has not been loaded by the CustomerCalibration feature.
            await EnsureCalibrationDataAsync();
            // Entries without a data point carry no info and are skipped.
            result.AddRange(_calibrationData.Where(x => x.DataPoint != null)
                                            .Select(x => CalibrationInfo.Create(x.DataPoint, x.Timestamp, AvailableFeatures)));
        }

        // Needs both a multi-point configuration and the feature to be available.
        if (_deviceConfig?.MultiPointCalibration != null && IsFeatureAvailable(DeviceFeature.MultiPointCalibration))
        {
            foreach (var table in _deviceConfig.MultiPointCalibration.Tables.Cast<MultiPointCalibrationTable>())
            {
                // Each table is read from the device; tables that return no info are left out.
                var info = await table.ReadCalibrationInfoAsync(_protEE31);
                if (info != null)
                {
                    result.Add(info);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// The configuration may narrow the live values to those a calibration feature can adjust;
    /// otherwise all are returned.
    /// </summary>
    public IReadOnlyCollection<IMeasurementValue> GetMeasurementValuesForCalibration(DeviceFeature calibrationFeature)
        => _deviceConfig?.LimitMeasurementValuesForCalibration(calibrationFeature, MeasurementValues) ?? MeasurementValues;

    #endregion Calibration and factory settings

    #region Feature getters and setters

    /// <summary>
    /// Like the other one-line getters, this throws unless the feature was initialized and returns
    /// the configuration's object for the feature cast to the interface, or null.
    /// </summary>
    public Task<IAutomaticReCovery> GetARCParameterAsync() => GetFeatureAsync<IAutomaticReCovery>(DeviceFeature.ARC);

    /// <summary>
    /// Like the other one-line setters, this writes the object, reboots if the feature asks for it,
    /// and then marks the feature to be read again.
    /// </summary>
    public Task SetARCParameterAsync(IAutomaticReCovery arc) => SetFeatureAsync(DeviceFeature.ARC, arc);

    public Task<IAutoAdjustment2> GetAutoAdjustment2Async() => GetFeatureAsync<IAutoAdjustment2>(DeviceFeature.AutoAdjustment2);

    public Task SetAutoAdjustment2Async(IAutoAdjustment2 autoAdjustment) => SetFeatureAsync(DeviceFeature.AutoAdjustment2, autoAdjustment);

    public Task<IAutoAdjustmentBehavior> GetAutoAdjustmentBehaviorAsync() => GetFeatureAsync<IAutoAdjustmentBehavior>(DeviceFeature.AutoAdjustmentBehavior);

    public Task SetAutoAdjustmentBehaviorAsync(IAutoAdjustmentBehavior autoAdjustmentBehavior) => SetFeatureAsync(DeviceFeature.AutoAdjustmentBehavior, autoAdjustmentBehavior);

    public Task<IAutoZero> GetAutoZeroAsync() => GetFeatureAsync<IAutoZero>(DeviceFeature.AutoZero);

    public Task SetAutoZeroAsync(IAutoZero autoZero) => SetFeatureAsync(DeviceFeature.AutoZero, autoZero);

    /// <summary>
    /// BACnet properties exist only while BACnet is the bus protocol; otherwise null.
    /// </summary>
    public async Task<IBACnetProperties> GetBACnetAsync() => await BACnetProperties.Create(_protEE31, DefaultBusProtocol);

    /// <summary>
    /// Written directly, without the reboot check and without marking the feature to be read again;
    /// the argument must be a BACnetProperties.
    /// </summary>
    public async Task SetBACnetAsync(IBACnetProperties bacnet)
    {
        ThrowIfInitializing();
        await ((BACnetProperties)bacnet).WriteToDeviceAsync(_protEE31, CreateWriteFeatureData());
    }

    public Task<ICommunicationMode> GetCommunicationModeAsync() => GetFeatureAsync<ICommunicationMode>(DeviceFeature.CommunicationMode);

    public Task SetCommunicationModeAsync(ICommunicationMode mode) => SetFeatureAsync(DeviceFeature.CommunicationMode, mode);

    public Task<ICondensationGuard> GetCondensationGuardParameterAsync() => GetFeatureAsync<ICondensationGuard>(DeviceFeature.CondensationGuard);

    public Task SetCondensationGuardParameterAsync(ICondensationGuard condensationGuard) => SetFeatureAsync(DeviceFeature.CondensationGuard, condensationGuard);

    public Task<IVolFlowCrossSection> GetCrossSectionAsync() => GetFeatureAsync<IVolFlowCrossSection>(DeviceFeature.VolFlowCrossSection);

    public Task SetCrossSectionAsync(IVolFlowCrossSection crossSection) => SetFeatureAsync(DeviceFeature.VolFlowCrossSection, crossSection);

    public Task<ICustomModbusMap> GetCustomModbusMapAsync() => GetFeatureAsync<ICustomModbusMap>(DeviceFeature.CustomModbusMap);

    public Task SetCustomModbusMapAsync(ICustomModbusMap modbusMap) => SetFeatureAsync(DeviceFeature.CustomModbusMap, modbusMap);

    /// <summary>
    /// Reads the current error list of the device; a failed read gives an empty list.
    /// </summary>
    public async Task<IReadOnlyCollection<IDeviceError>> GetDeviceErrorsAsync()
    {
        // Read on every call; nothing is cached.
        var result = await _protEE31.GetDeviceErrorListAsync(new GetErrorCmdParams());
        // A failed read is not thrown but reported as an empty list.
        if (result.Code != EECmdResultCode.Success)
        {
            return [];
        }

        var items = result.DeviceErrors.ToList();
        // A non-zero legacy error code is added as one more item with both other fields zero.
        if (result.LegacyError is byte legacyError && legacyError != 0)
        {
            items.Add(new DeviceErrorItem(legacyError, 0, 0));
        }

        // Each item is wrapped with the protocol and configuration it may need to describe itself.
        return items.Select(x => new DeviceError(_protEE31, x, _deviceConfig)).ToList();
    }

    public Task<IDifferentialPressureApplications> GetDifferentialPressureApplicationSettingsAsync()
        => GetFeatureAsync<IDifferentialPressureApplications>(DeviceFeature.DifferentialPressureApplications);

    public Task<IEthernetSettings> GetEthernetSettingsAsync() => GetFeatureAsync<IEthernetSettings>(DeviceFeature.EthernetSettings);

    public Task SetEthernetSettingsAsync(IEthernetSettings ethernetSettings) => SetFeatureAsync(DeviceFeature.EthernetSettings, ethernetSettings);

    /// <summary>
    /// Sets the progress callback on the returned event log object, where it stays until the next
    /// call replaces it.
    /// </summary>
    public async Task<IEventLog> GetEventLogAsync(Action<int> progressUpdate)
    {
        var eventLog = (EventLogFeature)await GetFeatureAsync<IEventLog>(DeviceFeature.EventLog);
        eventLog.UpdateProgress = progressUpdate;
        return eventLog;
    }

    /// <summary>
    /// The first feature in the given order that has a custom label wins; null when none has one or
    /// there is no configuration.
    /// </summary>
    public string GetFeatureCustomLabel(IEnumerable<DeviceFeature> viewRequiredFeatures)
    {
        foreach (var feature in viewRequiredFeatures)
        {
            if (_deviceConfig?.FeatureCustomLabel.TryGetValue(feature, out var label) == true)
            {
                return label;
            }
        }

        return null;
    }

    public Task<IGasLibrary> GetGasLibraryAsync() => GetFeatureAsync<IGasLibrary>(DeviceFeature.GasLibrary);

    public Task SetGasLibraryAsync(IGasLibrary gasLibrary) => SetFeatureAsync(DeviceFeature.GasLibrary, gasLibrary);

    /// <summary>
    /// Base devices do not support heating modes; derived devices may override this and the setter.
    /// </summary>
    public virtual Task<IReadOnlyCollection<IHeatingMode>> GetHeatingModesAsync()
        => throw new NotSupportedException($"Feature not supported: {DeviceFeature.HeatingModeSettings}");

    public virtual Task SetHeatingModesAsync(IReadOnlyCollection<IHeatingMode> heatingModes)
        => throw new NotSupportedException($"Feature not supported: {DeviceFeature.HeatingModeSettings}");

    public Task<IHistogramFeature> GetHistogramsAsync() => GetFeatureAsync<IHistogramFeature>(DeviceFeature.Histogram);

    public Task<IHumidityNoiseReduction> GetHumidityNoiseReductionAsync() => GetFeatureAsync<IHumidityNoiseReduction>(DeviceFeature.HumidityNoiseReduction);

    public Task SetHumidityNoiseReductionAsync(IHumidityNoiseReduction humidityNoiseReduction) => SetFeatureAsync(DeviceFeature.HumidityNoiseReduction, humidityNoiseReduction);

    /// <summary>
    /// Reads the log data info from the device again on every call, in addition to the read done at
    /// initialization.
    /// </summary>
    public async Task<ILogDataDownload> GetLogDataInfoAsync() => await ReadFeatureAsync(await GetFeatureAsync<ILogDataDownload>(DeviceFeature.LogDataDownload));

    public Task<ILowFlowCutOff> GetLowFlowCutOffAsync() => GetFeatureAsync<ILowFlowCutOff>(DeviceFeature.LowFlowCutOff);

    public Task SetLowFlowCutOffAsync(ILowFlowCutOff lowFlowCutOff) => SetFeatureAsync(DeviceFeature.LowFlowCutOff, lowFlowCutOff);

    public Task<ILowHumidityOperation> GetLowHumidityOperationAsync() => GetFeatureAsync<ILowHumidityOperation>(DeviceFeature.LowHumidityOperation);

    public Task SetLowHumidityOperationAsync(ILowHumidityOperation lowHumidityOperation) => SetFeatureAsync(DeviceFeature.LowHumidityOperation, lowHumidityOperation);

    public Task<IAveraging> GetMeasurementAveragingAsync() => GetFeatureAsync<IAveraging>(DeviceFeature.Averaging);

    public Task SetMeasurementAveragingAsync(IAveraging averaging) => SetFeatureAsync(DeviceFeature.Averaging, averaging);

    /// <summary>
    /// Returns the configuration's interval list; it throws if the feature was not initialized.
    /// </summary>
    public Task<IReadOnlyCollection<IMeasurementInterval>> GetMeasurementIntervalsAsync()
    {
        ThrowIfNotInitialized(DeviceFeature.MeasurementInterval);
        return Task.FromResult<IReadOnlyCollection<IMeasurementInterval>>(_deviceConfig.MeasurementIntervals);
    }

    /// <summary>
    /// Intervals are written one by one; if one write throws, the earlier ones stay written and the
    /// feature is not marked to be read again.
    /// </summary>
    public async Task SetMeasurementIntervalsAsync(IReadOnlyCollection<IMeasurementInterval> measurementIntervals)
    {
        ThrowIfInitializing();
        foreach (var interval in measurementIntervals)
        {
            await WriteAsync(interval);
        }
        // One invalidation covers all intervals that were written.
        InvalidateFeature(DeviceFeature.MeasurementInterval);
    }

    public Task<IMediumCorrection> GetMediumCorrectionAsync() => GetFeatureAsync<IMediumCorrection>(DeviceFeature.MediumCorrection);

    public Task SetMediumCorrectionAsync(IMediumCorrection mediumCorrection) => SetFeatureAsync(DeviceFeature.MediumCorrection, mediumCorrection);

    public Task<IMeasurementRange> GetMeasurementRangeAsync() => GetFeatureAsync<IMeasurementRange>(DeviceFeature.MeasurementRange);

    public Task<IModbusMap> GetModbusMapValuesAsync() => GetFeatureAsync<IModbusMap>(DeviceFeature.ModbusMap);

    public Task SetModbusMapValuesAsync(IModbusMap modbusMap) => SetFeatureAsync(DeviceFeature.ModbusMap, modbusMap);

    public Task<IMultiPointCalibration> GetMultiPointCalibrationAsync() => GetFeatureAsync<IMultiPointCalibration>(DeviceFeature.MultiPointCalibration);

    public Task SetMultiPointCalibrationAsync(IMultiPointCalibration multiPointCalibration) => SetFeatureAsync(DeviceFeature.MultiPointCalibration, multiPointCalibration);

    /// <summary>
    /// Always throws; Omniport features are not offered by this device family.
    /// </summary>
    public Task<T> GetOmniportFeatureAsync<T>() where T : OmniportFeature
        => throw new NotSupportedException("Omniport features are not supported by EE31 devices");

    public Task SetOmniportFeatureAsync<T>(T omniportFeature) where T : OmniportFeature
        => throw new NotSupportedException("Omniport features are not supported by EE31 devices");

    public Task<IOpticalStatusIndication> GetOpticalStatusIndicationAsync() => GetFeatureAsync<IOpticalStatusIndication>(DeviceFeature.OpticalStatusIndication);

    public Task SetOpticalStatusIndicationAsync(IOpticalStatusIndication opticalStatusIndication) => SetFeatureAsync(DeviceFeature.OpticalStatusIndication, opticalStatusIndication);

    public Task<IOutputSimulation> GetOutputSimulationAsync() => GetFeatureAsync<IOutputSimulation>(DeviceFeature.OutputSimulation);

    public Task<IPressureCompensation> GetPressureCompensationAsync() => GetFeatureAsync<IPressureCompensation>(DeviceFeature.PressureCompensation);

    public Task SetPressureCompensationAsync(IPressureCompensation pressureCompensation) => SetFeatureAsync(DeviceFeature.PressureCompensation, pressureCompensation);

    public virtual Task<(IProbeSettings probeSettings, IReadOnlyCollection<IProbeConfiguration> probeList)> GetProbesAsync()
        => throw new NotSupportedException($"Feature not supported: {DeviceFeature.Probes}");

    public virtual Task<bool> GetProbeModbusPropertiesAsync(IProbeConfiguration probe, bool checkCommunicationOnly)
        => throw new NotSupportedException($"Feature not supported: {DeviceFeature.Probes}");

    public virtual Task<IStatusInformation> GetProbeStatusInformationAsync(IProbeConfiguration probe)
        => throw new NotSupportedException($"Feature not supported: {DeviceFeature.StatusInformation}");

    public virtual Task<IWaterContentParamsAB> GetProbeWaterContentParamsAsync(IProbeConfiguration probe)
        => throw new NotSupportedException($"Feature not supported: {DeviceFeature.WaterContentParams}");

    /// <summary>
    /// No probe features in the base class.
    /// </summary>
    public virtual bool IsProbeFeatureAvailable(IProbeConfiguration probe, DeviceFeature feature) => false;

    public virtual Task SetProbesAsync(IProbeSettings probeSettings, IReadOnlyCollection<IProbeConfiguration> probeList)
        => throw new NotSupportedException($"Feature not supported: {DeviceFeature.Probes}");

    public virtual Task SetProbeWaterContentParamsAsync(IProbeConfiguration probe, IWaterContentParamsAB waterContentParams)
        => throw new NotSupportedException($"Feature not supported: {DeviceFeature.WaterContentParams}");

    public Task<IMeasurementInterval> GetResponseTimeAsync() => GetFeatureAsync<IMeasurementInterval>(DeviceFeature.ResponseTime);

    public Task SetResponseTimeAsync(IMeasurementInterval responseTime) => SetFeatureAsync(DeviceFeature.ResponseTime, responseTime);

    public Task<ISensingElementExchangeCounter> GetSensingElementExchangeCounterAsync() => GetFeatureAsync<ISensingElementExchangeCounter>(DeviceFeature.SensingElementExchangeCounter);

    public Task SetSensingElementExchangeCounterAsync(ISensingElementExchangeCounter sensingElementExchangeCounter) => SetFeatureAsync(DeviceFeature.SensingElementExchangeCounter, sensingElementExchangeCounter);

    public Task<IRefTempAndPressureValue> GetStandardRefValuesAsync() => GetFeatureAsync<IRefTempAndPressureValue>(DeviceFeature.StandardReferenceValues);

    public Task SetStandardRefValuesAsync(IRefTempAndPressureValue standardReferenceValues) => SetFeatureAsync(DeviceFeature.StandardReferenceValues, standardReferenceValues);

    /// <summary>
    /// Status information is read from the device again on every call.
    /// </summary>
    public async Task<IStatusInformation> GetStatusInformationAsync() => await ReadFeatureAsync(await GetFeatureAsync<IStatusInformation>(DeviceFeature.StatusInformation));

    /// <summary>
    /// Returns the cached text without reading the device.
    /// </summary>
    public Task<string> GetUserTextAsync()
    {
        ThrowIfNotInitialized(DeviceFeature.UserText);
        return Task.FromResult(_userText);
    }

    /// <summary>
    /// The device is written first; the cache and the change event follow only when the write
    /// succeeded.
    /// </summary>
    public async Task SetUserTextAsync(string userText)
    {
        ThrowIfInitializing();
        (await _protEE31.SetUserTextAsync(new SetUserTextCmdParams(userText))).ThrowOnFailure();
        _userText = userText;
        FireUserTextChanged(userText);
    }

    public Task<IWaterContentParamsAB> GetWaterContentParamsAsync() => GetFeatureAsync<IWaterContentParamsAB>(DeviceFeature.WaterContentParams);

    public Task SetWaterContentParamsAsync(IWaterContentParamsAB waterContentParams) => SetFeatureAsync(DeviceFeature.WaterContentParams, waterContentParams);

    public Task<IWorkingPressure> GetWorkingPressureAsync() => GetFeatureAsync<IWorkingPressure>(DeviceFeature.WorkingPressure);

    public Task SetWorkingPressureAsync(IWorkingPressure workingPressure) => SetFeatureAsync(DeviceFeature.WorkingPressure, workingPressure);

    /// <summary>
    /// Delegates to the overridable save; the outputs are not marked to be read again.
    /// </summary>
    public async Task SetAnalogOutputsAsync(IReadOnlyCollection<IAnalogOutputConfiguration> analogOutputList)
    {
        ThrowIfInitializing();
        await SaveAnalogOutputsToDeviceAsync(analogOutputList);
    }

    /// <summary>
    /// Same as the analog outputs, through the relay save.
    /// </summary>
    public async Task SetRelayOutputsAsync(IReadOnlyCollection<IRelayOutputConfiguration> relayOutputList)
    {
        ThrowIfInitializing();
        await SaveRelayOutputsToDeviceAsync(relayOutputList);
    }

    #endregion Feature getters and setters

    #region Import/export, log data, firmware

    /// <summary>
    /// Passes this device to the base export overload.
    /// </summary>
    public async Task<string> ExportConfigurationAsync(string settingsFile, bool overwrite)
        => await ExportConfigurationAsync(settingsFile, overwrite, (IEEDevice)this);

    /// <summary>
    /// Passes this device and its configuration to the base import overload.
    /// </summary>
    public async Task<string> ImportConfigurationAsync(string settingsFile)
        => await ImportConfigurationAsync(settingsFile, (IEEDevice)this, _deviceConfig);

    /// <summary>
    /// Requires LogDataDownload to be initialized, which needs a configuration with log data.
    /// </summary>
    public async Task ReadLogDataAsync(string destination, DateTime? fromUTC, DateTime? toUTC, ushort stepWidth,
        MVCode[] mvCodes, CancellationToken cancellationToken)
    {
        ThrowIfNotInitialized(DeviceFeature.LogDataDownload);
        await _deviceConfig.LogData.ReadLogDataAsync(_protEE31, destination, fromUTC, toUTC, stepWidth, mvCodes, cancellationToken);
    }

    /// <summary>
    /// Writes the firmware; the device restarts afterwards and has to be scanned again.
    /// </summary>
    public async Task UpdateFirmwareAsync(IFirmwareUpdateDefinition firmwareUpdate)
    {
        ThrowIfInitializing();
        ThrowIfNotInitialized(DeviceFeature.FirmwareUpdate);

        // Timers are stopped for the update; StartTimers is called again at the end of
        // InitBasicAsync.
        StopTimers();
        // The callbacks keep IsBootloader, the progress of the FirmwareUpdate feature and the COM
        // port settings in step while the update runs.
        await FirmwareUpdater.ApplyAsync(_protEE31, DefaultBusProtocol, firmwareUpdate, IsBootloader, null,
            isBootloader =>
            {
                _isBootloader = isBootloader;
                FirePropertyChanged(nameof(IsBootloader));
            },
            progress => FireFeatureProgress(new FeatureProgress { FeatureType = DeviceFeature.FirmwareUpdate, ProgressPercent = progress }),
            FireComPortSettingsChanged,
            Logger);
    }

    #endregion Import/export, log data, firmware

    #region Protected methods

    /// <summary>
    /// Returns a clone of the value, taken under the lock.
    /// </summary>
    protected T GetCloneProtected<T>(T value, SemaphoreSlim lk) where T : ICloneable
    {
        // Takes a Monitor lock on the given object, the same way MeasurementValues locks
        // _MeasurementValuesLock.
        lock (lk)
        {
            // A null value gives default(T) instead of calling Clone.
            return value == null ? default : (T)value.Clone();
        }
    }

    /// <summary>
    /// Stores a clone of the value, taken under the lock.
    /// </summary>
    protected void SetCloneProtected<T>(ref T field, T value, SemaphoreSlim lk) where T : ICloneable
    {
        lock (lk)
        {
            // The field receives a clone, so later changes to the caller's object do not reach it.
            field = value == null ? default : (T)value.Clone();
        }
    }

    /// <summary>
    /// Reads a feature of the configuration from the device; a null feature stays null.
    /// </summary>
    protected async Task<T> ReadFeatureAsync<T>(T feature)
    {
        // Lets getters pass an optional feature of the configuration straight through.
        if (feature is not null)
        {
            // Each read gets fresh read data built from a snapshot of the current live values.
            await ((IDeviceFeature)feature).ReadFromDeviceAsync(_protEE31, CreateReadFeatureData());
        }
        return feature;
    }

    /// <summary>
    /// Writes a feature to the device and marks it to be read again.
    /// </summary>
    protected Task WriteFeatureAsync<TI, TImpl>(TI value) where TImpl : TI
        => SetFeatureAsync(((IDeviceFeature)(TImpl)value).Type, value);

    /// <summary>
    /// Builds the device name from the measurands the device offers.
    /// </summary>
    protected void UpdateDeviceName(IEnumerable<MVCode> supportedMeasurands)
    {
        // Null without a configuration, in which case DeviceName shows ModelText again.
        _deviceName = _deviceConfig?.GetCustomDeviceName(supportedMeasurands);
        FirePropertyChanged(nameof(DeviceName));
    }

    /// <summary>
    /// Each output must be an AnalogOutputConfiguration, and each is written with fresh write data.
    /// </summary>
    protected virtual async Task SaveAnalogOutputsToDeviceAsync(IReadOnlyCollection<IAnalogOutputConfiguration> analogOutputList)
    {
        foreach (var analogOutput in analogOutputList.Cast<AnalogOutputConfiguration>())
        {
            await analogOutput.WriteToDeviceAsync(_protEE31, CreateWriteFeatureData());
        }
    }

    /// <summary>
    /// Each output must be a RelayOutputConfiguration.
    /// </summary>
    protected virtual async Task SaveRelayOutputsToDeviceAsync(IReadOnlyCollection<IRelayOutputConfiguration> relayOutputList)
    {
        foreach (var relayOutput in relayOutputList.Cast<RelayOutputConfiguration>())
        {
            await relayOutput.WriteToDeviceAsync(_protEE31, CreateWriteFeatureData());
        }
    }

    /// <summary>
    /// Used as the selector in both read and write feature data to turn a data point into the byte
    /// the device expects.
    /// </summary>
    protected abstract byte GetMVCodeOrIndex(IDataPointConfiguration dataPoint);

    /// <summary>
    /// Returning null makes CustomerCalibrationSetPointAsync report a failed calibration.
    /// </summary>
    protected abstract Task<double?> GetMeasurementValueForCalibrationAsync(IDataPointConfiguration dataPoint, MVCode mvCodeForCalib);

    /// <summary>
    /// Called at calibration feature initialization and by EnsureCalibrationDataAsync; the result
    /// replaces _calibrationData.
    /// </summary>
    protected abstract Task<IEnumerable<CalibrationData>> GetCalibrationDataAsync();

    /// <summary>
    /// Called with a newly computed line by the set-point path and with offset 0 and gain 1 by the
    /// reset path.
    /// </summary>
    protected abstract Task SetCalibrationDataAsync(IDataPointConfiguration dataPoint, MVCode mvCodeForCalib, float offset, float gain, float lower, float upper, DateTime date);

    /// <summary>
    /// Reads the features every EE31 device has in common; the device classes add their own
    /// after calling this.
    /// </summary>
    protected override async Task InitFeatureAsync(DeviceFeature feature, IDeviceFeatureInitData data)
    {
        // Marks a feature as done only after its data was read without an exception.
        switch (feature)
        {
            case DeviceFeature.Basic:
                // InitBasicAsync takes care of the Basic feature's own state, including the early
                // return for devices without configuration.
                await InitBasicAsync();
                break;

            case DeviceFeature.UserText:
                // A failed read throws here, so UserText is not marked as done.
                var userText = await _protEE31.GetUserTextAsync();
                userText.ThrowOnFailure();
                _userText = userText.Text;
                SetFeatureInitDone(feature);
                break;

            case DeviceFeature.FirmwareUpdate:
                // Any other init data type becomes null, and no update search is done.
                await InitFirmwareUpdateAsync(data as FirmwareUpdateInitData);
                SetFeatureInitDone(feature);
                break;

            case DeviceFeature.CustomerCalibration:
            case DeviceFeature.CustomerCalibrationOffsetOnly:
            case DeviceFeature.CustomerCalibrationOnePoint:
            case DeviceFeature.CustomerCalibrationTwoPoints:
                // All four calibration variants load the same list; each marks only itself as
                // done.
                _calibrationData = (await GetCalibrationDataAsync()).ToList();
                SetFeatureInitDone(feature);
                break;

            case DeviceFeature.FactorySettings:
                await InitFactorySettingsAsync();
                SetFeatureInitDone(feature);
                break;

            case DeviceFeature.MeasurementInterval:
                // Reads every interval from the device before the feature is marked as done.
                foreach (var interval in _deviceConfig.MeasurementIntervals)
                {
                    await ReadFeatureAsync(interval);
                }
                SetFeatureInitDone(feature);
                break;

            // These features need no data from the device.
            case DeviceFeature.LiveValues:
            case DeviceFeature.ImportExport:
            case DeviceFeature.CsvDataLogging:
            case DeviceFeature.DeviceErrors:
                SetFeatureInitDone(feature);
                break;

            default:
                // Features that have no object in the configuration are not marked as done.
                if (GetConfigFeature(feature) is { } configFeature)
                {
                    if (configFeature is LogDataDownload logData)
                    {
                        // The log data is told which measurands the live values offer before it is
                        // read.
                        logData.AvailableMeasurands = MeasurementValues.Select(x => (x.DataPoint.Measurand, x.DataPoint.MainMeasurand)).ToList();
                    }
                    await ReadFeatureAsync(configFeature);
                    SetFeatureInitDone(feature);
                }
                break;
        }
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (disposing)
        {
            // The semaphore is released only on explicit disposal.
            _MeasurementValuesLock.Dispose();
        }
    }

    #endregion Protected methods

    #region Private methods

    /// <summary>
    /// Builds the context that features get when reading from the device.
    /// </summary>
    private OptionalReadFeatureData CreateReadFeatureData()
    {
        List<MeasurementValue> values;
        lock (_MeasurementValuesLock)
        {
            // Copies the live values under the lock so the selections below work on a stable list.
            values = _MeasurementValues.ToList();
        }

        // MVLimits keeps the limit of the first data point found for each measurand.
        return new OptionalReadFeatureData
        {
            AvailableDataPoints = values.Select(x => x.DataPoint).ToList(),
            DataPointSelector = GetMVCodeOrIndex,
            DeviceConfiguration = _deviceConfig,
            MVLimits = values.GroupBy(x => x.DataPoint.Measurand)
                             .ToDictionary(x => x.Key, x => x.First().DataPoint.MeasurandLimit),
            MVIndexes = _measuredValues.Select(x => (byte)x).ToList(),
        };
    }

    /// <summary>
    /// Write data only carries the configuration and the code/index selector.
    /// </summary>
    private OptionalWriteFeatureData CreateWriteFeatureData()
        => new() { DeviceConfiguration = _deviceConfig, MVCodeOrIndexSelector = GetMVCodeOrIndex };

    /// <summary>
    /// Loads calibration data on demand for callers that run before or without the calibration
    /// feature.
    /// </summary>
    private async Task EnsureCalibrationDataAsync()
    {
        // Only CustomerCalibration is checked, so when only another calibration variant was
        // initialized the data is loaded again.
        if (!IsFeatureInitialized(DeviceFeature.CustomerCalibration))
        {
            _calibrationData = (await GetCalibrationDataAsync()).ToList();
        }
    }

    /// <summary>
    /// The feature object of the device configuration that holds a feature, or null.
    /// </summary>
    private object GetConfigFeature(DeviceFeature feature) => feature switch
    {
        DeviceFeature.ARC => _deviceConfig?.AutomaticReCovery,
        DeviceFeature.AutoAdjustment2 => _deviceConfig?.AutoAdjustment2,
        DeviceFeature.AutoAdjustmentBehavior => _deviceConfig?.AutoAdjustmentBehavior,
        DeviceFeature.AutoZero => _deviceConfig?.AutoZeroSettings,
        DeviceFeature.Averaging => _deviceConfig?.Averaging,
        DeviceFeature.CommunicationMode => _deviceConfig?.CommunicationMode,
        DeviceFeature.CondensationGuard => _deviceConfig?.CondensationGuard,
        DeviceFeature.CustomModbusMap => _deviceConfig?.CustomModbusMap,
        DeviceFeature.DifferentialPressureApplications => _deviceConfig?.DifferentialPressureApplicationSettings,
        DeviceFeature.EthernetSettings => _deviceConfig?.EthernetSettings,
        DeviceFeature.EventLog => _deviceConfig?.EventLog,
        DeviceFeature.GasLibrary => _deviceConfig?.GasLibrary,
        DeviceFeature.Histogram => _deviceConfig?.Histogram,
        DeviceFeature.HumidityNoiseReduction => _deviceConfig?.MeasurementFilter,
        DeviceFeature.LogDataDownload => _deviceConfig?.LogData,
        DeviceFeature.LowFlowCutOff => _deviceConfig?.LowFlowCutOff,
        DeviceFeature.LowHumidityOperation => _deviceConfig?.LowHumidityOperation,
        DeviceFeature.MeasurementRange => _deviceConfig?.MeasurementRange,
        DeviceFeature.MediumCorrection => _deviceConfig?.MediumCorrection,
        DeviceFeature.ModbusMap => _deviceConfig?.ModbusMap,
        DeviceFeature.MultiPointCalibration => _deviceConfig?.MultiPointCalibration,
        DeviceFeature.OpticalStatusIndication => _deviceConfig?.OpticalStatusIndication,
        DeviceFeature.OutputSimulation => _deviceConfig?.OutputSimulation,
        DeviceFeature.PressureCompensation => _deviceConfig?.PressureCompensation,
        DeviceFeature.ResponseTime => _deviceConfig?.ResponseTime,
        DeviceFeature.SensingElementExchangeCounter => _deviceConfig?.SensingElementExchangeCounter,
        DeviceFeature.StandardReferenceValues => _deviceConfig?.StdRefTempAndPressure,
        DeviceFeature.StatusInformation => _deviceConfig?.StatusInformation,
        DeviceFeature.VolFlowCrossSection => _deviceConfig?.VolFlowCrossSection,
        DeviceFeature.WaterContentParams => _deviceConfig?.WaterContentParams,
        DeviceFeature.WorkingPressure => _deviceConfig?.WorkingPressure,
        _ => null,
    };

    /// <summary>
    /// Throws unless the feature is initialized; a null object casts to null, and a wrong type
    /// throws InvalidCastException.
    /// </summary>
    private Task<T> GetFeatureAsync<T>(DeviceFeature feature)
    {
        ThrowIfNotInitialized(feature);
        return Task.FromResult((T)GetConfigFeature(feature));
    }

    /// <summary>
    /// Reads the device identity and sets up the feature set; the steps after the firmware read run
    /// only with a configuration.
    /// </summary>
    private async Task InitBasicAsync()
    {
        // The outputs are found again by the device classes on every Basic.
        _analogOutputIds.Clear();
        // Both output id lists start empty for the derived classes to fill.
        _relayOutputIds.Clear();

        // Asks the main unit for its firmware version.
        var fwRev = await _protEE31.GetFWVersionAsync(GetFirmwareRevCmdParams.FromMain());
        if (fwRev.Code == EECmdResultCode.Success)
        {
            // Kept for the firmware update search.
            _firmwareVersion = (fwRev.Major, fwRev.Minor, fwRev.Revision);
            FirmwareRev = new FirmwareInfo
            {
                Rev = new LabeledValue(_deviceConfig)
                {
                    PropertyName = nameof(FirmwareRev),
                    Value = VersionFormat.FormatFirmwareVersionForDisplay(fwRev.Major, fwRev.Minor, fwRev.Revision),
                },
                BuildNumber = fwRev.BuildNumber,
                IsProduction = fwRev.IsProduction,
            };
            // The configuration learns the version before it picks its variant below.
            _deviceConfig?.SetFirmwareRev(fwRev.Major, fwRev.Minor, fwRev.Revision);
            FirePropertyChanged(nameof(FirmwareRev));
        }
        else
        {
            // A failed read is only logged; the previous FirmwareRev stays.
            Logger.LogWarning("Unable to get the firmware version ({code})", fwRev.Code);
        }

        // A device without configuration offers nothing more than its identification.
        if (_deviceConfig is null)
        {
            // Without a configuration Basic is done here, and no timers are started.
            SetFeatureInitDone(DeviceFeature.Basic);
            return;
        }

        // The command converters of some configurations depend on the firmware version and variant.
        await _deviceConfig.SetOptionalDeviceVariantAsync(_protEE31);
        // Must follow the variant choice, because the converters of some configurations depend on
        // it.
        _protEE31.CmdConverters = _deviceConfig.CmdConverters;

        // Iterates over a copy because features are removed from the set inside the loop.
        foreach (var availableFeature in AvailableFeatures.ToList())
        {
            // Only optional features are asked; all others stay available.
            if (GetConfigFeature(availableFeature) is IDeviceFeatureOptional optional && !await optional.IsAvailable(_protEE31))
            {
                AvailableFeatures.Remove(availableFeature);
            }
        }

        if (_deviceConfig.SoftwareConfigurationJumperPos is int jumperPos)
        {
            var jumper = await _protEE31.GetJumperAsync();
            // Example: position 2 with three reported jumpers gives the third jumper's state; with
            // two jumpers it gives null.
            SoftwareConfigJumperEnabled = jumper.Code == EECmdResultCode.Success && jumperPos < jumper.JumperPositions.Count
                ? jumper.JumperPositions[jumperPos]
                : null;
        }

        // Updates the user may apply are offered; silent ones are applied here.
        var updates = new List<IConfigurationUpdate>();
        // A failing check only leaves that update out and is logged.
        foreach (var update in _deviceConfig.ConfigurationUpdates)
        {
            try
            {
                // Only the ok part of the check result decides whether the update is offered.
                if ((await update.CheckRequirementsAsync(_protEE31)).ok)
                {
                    updates.Add(update);
                }
            }
            catch (Exception exc)
            {
                Logger.LogWarning(exc, "Configuration update check failed");
            }
        }
        // Replaces the list offered to the user.
        ConfigurationUpdates = updates;

        // Silent updates get the serial number for their check and are applied at once.
        foreach (var update in _deviceConfig.ConfigurationUpdatesSilent)
        {
            try
            {
                if (await update.CheckRequirementsAsync(_protEE31, new ConfigurationUpdateInfos { SerialNumber = SerialNumber.Value }))
                {
                    await update.ApplyAsync(_protEE31);
                }
            }
            catch (Exception exc)
            {
                // A failed silent update is logged, and the remaining updates still run.
                Logger.LogWarning(exc, "Silent configuration update failed");
            }
        }

        // Reached only when there is a configuration.
        StartTimers();
    }

    /// <summary>
    /// Builds the reset items offered to the user.
    /// </summary>
    private async Task InitFactorySettingsAsync()
    {
        var items = new List<IFactoryResetItem>();
        foreach (var item in _deviceConfig.GetFactoryResetItems())
        {
            // Items that do not reset a feature are always offered; feature items only when the
            // device reports the feature.
            if (item is not DeviceFeatureResetItem featureItem || await featureItem.Feature.IsAvailable(_protEE31))
            {
                items.Add(item);
            }
        }

        if (IsCalibrationAvailable())
        {
            await EnsureCalibrationDataAsync();
            // Adds one reset item per calibration entry together with the multi-point tables.
            items.AddRange(CalibrationFactoryResetItem.Create(_calibrationData, _deviceConfig.MultiPointCalibration));
        }

        // Replaces the whole list, so a repeated initialization does not duplicate items.
        FactorySettings = items;
    }

    private async Task InitFirmwareUpdateAsync(FirmwareUpdateInitData initData)
    {
        // Without a server and a cache folder there is nothing to search.
        if (string.IsNullOrEmpty(initData?.OnlineUpdateUrl) || string.IsNullOrEmpty(initData.LocalPath))
        {
            // Empty when no server address or no local folder is given, or when the init data is
            // missing.
            FirmwareUpdatesAvailable = [];
        }
        else
        {
            var downloader = new FirmwareDownloader(initData.OnlineUpdateUrl, initData.LocalPath, initData.AdditionalLocalSearchPaths);
            // The hardware code is passed as the boot code only in boot mode; version and hardware
            // code go in as single-entry lists.
            FirmwareUpdatesAvailable = await downloader.GetDeviceFirmwareUpdatesAsync(ModelText,
                IsBootloader ? HWCode : null,
                FirmwareRev.Rev.Value,
                FirmwareRev.BuildNumber,
                [HWCode],
                [_firmwareVersion.major],
                [_firmwareVersion.minor],
                [_firmwareVersion.revision],
                initData.AllowDowngrade,
                initData.SkipHWCodeCheck,
                initData.ShowBuildNumberAndReleaseState,
                message => Logger.LogDebug("{message}", message));
        }

        // Raised in both branches, so listeners also see an empty result.
        FirePropertyChanged(nameof(FirmwareUpdatesAvailable));
    }

    /// <summary>
    /// True when any of the four customer calibration variants is available.
    /// </summary>
    private bool IsCalibrationAvailable()
        => IsFeatureAvailable(DeviceFeature.CustomerCalibration)
           || IsFeatureAvailable(DeviceFeature.CustomerCalibrationOffsetOnly)
           || IsFeatureAvailable(DeviceFeature.CustomerCalibrationOnePoint)
           || IsFeatureAvailable(DeviceFeature.CustomerCalibrationTwoPoints);

    /// <summary>
    /// Whether a point of an adjustment is the lower one: as chosen, or below the middle of the
    /// measurand range.
    /// </summary>
    private static bool IsLowerPoint(CalibrationData calib, double referenceValue, CalibrationPointType pointType)
    {
        // An explicit choice of lower or upper point always wins.
        if (pointType != CalibrationPointType.Auto)
        {
            return pointType == CalibrationPointType.Lower;
        }

        var limit = calib.DataPoint?.MeasurandLimit;
        // Auto with no limit, or with an open lower or upper limit, counts as lower. Example:
        // limits 0..100 and reference 30 is below the middle 50, so lower; reference 70 is upper.
        return limit == null || limit.Lower == double.MinValue || limit.Upper == double.MaxValue
               || referenceValue < (limit.Lower + limit.Upper) / 2;
    }

    /// <summary>
    /// Resets one data point's adjustment according to its kind; the entry in memory is not changed
    /// here.
    /// </summary>
    private async Task ResetCalibrationAsync(IDataPointConfiguration dataPoint)
    {
        // Matches the data point by reference; an unknown data point throws ArgumentException.
        var calib = _calibrationData.FirstOrDefault(x => x.DataPoint == dataPoint)
                    ?? throw new ArgumentException($"Unsupported reset item ({dataPoint?.Measurand})", nameof(dataPoint));

        if (calib.SelfAdjustment != null)
        {
            // Self adjustments reset themselves through the protocol.
            await calib.ResetSelfAdustment(_protEE31);
        }
        else if (TryGetAsicAdjustment(calib, out var asicAdjustment))
        {
            // ASIC adjustments reset on the device.
            await asicAdjustment.ResetCalibrationAsync(_protEE31);
        }
        else
        {
            // Writes the identity line, offset 0 and gain 1, while keeping the stored lower and
            // upper points.
            await SetCalibrationDataAsync(calib.DataPoint, calib.CalibrationMVCode, 0f, 1f, (float)calib.LowerPt, (float)calib.UpperPt, DateTime.Now);
        }
    }

    /// <summary>
    /// The shared path of the setters; nothing is marked if the write throws.
    /// </summary>
    private async Task SetFeatureAsync(DeviceFeature feature, object value)
    {
        ThrowIfInitializing();
        // Writes the object and reboots first when the feature asks for it.
        await WriteAsync(value);
        // Comes after the write, so the next access reads the device's state after the change.
        InvalidateFeature(feature);
    }

    /// <summary>
    /// Looks up the ASIC adjustment by the class of the entry's measurand; false when there is no
    /// data point, no configuration or no matching entry.
    /// </summary>
    private bool TryGetAsicAdjustment(CalibrationData calib, out AsicAdjustment asicAdjustment)
    {
        asicAdjustment = null;
        // asicAdjustment is set to null above so it has a value when the lookup is skipped.
        return calib.DataPoint != null
               && _deviceConfig?.AsicAdjustments?.TryGetValue(calib.DataPoint.Measurand.GetClass(), out asicAdjustment) == true;
    }

    /// <summary>
    /// Writes a feature to the device, rebooting the device where the feature asks for it.
    /// </summary>
    private async Task WriteAsync(object value)
    {
        // The value must implement IDeviceFeature; any other object throws InvalidCastException.
        var feature = (IDeviceFeature)value;
        await feature.WriteToDeviceAsync(_protEE31, CreateWriteFeatureData());
        // Only features that report NeedsReboot at this moment cause a reboot.
        if (feature is IDeviceFeatureWithReboot { NeedsReboot: true } featureWithReboot)
        {
            await featureWithReboot.RebootAsync(_protEE31);
        }
    }

    #endregion Private methods
}
