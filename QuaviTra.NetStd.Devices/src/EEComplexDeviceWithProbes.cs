/*
 * Drives a measuring device whose values come from probes on an RS485 Modbus sub-bus, using the
 * `_protEE31` command channel inherited from the base class. Initialising the Basic feature reads
 * the hardware component list, records which relay and analog outputs answer, finds the root-probe
 * Modbus sub-device and loads its probe list into a cache. That cache, guarded by a semaphore,
 * supplies the data points that outputs, display lines, calibration and the live measurement list
 * use. `_ProbeDiscovery` mirrors the device's sensor-discovery mode. While it is on, outputs are
 * read-only, saves are skipped and the update timer rescans the probe list. Calibration
 * temporarily tunnels EE31 commands to a single probe and restores normal Modbus traffic
 * afterwards.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

using QuaviTra.NetStd.Communication;
using QuaviTra.NetStd.Communication.Logging;
using QuaviTra.NetStd.Communication.TransmissionLayer;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Configuration;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.I2C.Features.Heating;
using QuaviTra.NetStd.Devices.I2C.Features.MeasurementMode;
using QuaviTra.NetStd.Devices.MCP2221.Features.MeasurementModes;
using QuaviTra.NetStd.Devices.MCP2221.Features.SensorSettings;
using QuaviTra.NetStd.Devices.Ethernet.Features.ConnectedDevices;
using QuaviTra.NetStd.Devices.Ethernet.Features.Probes;
using QuaviTra.NetStd.Devices.Ethernet.Features.Transmitters;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Devices {
  /// <summary>
  /// Implements `IEEDevice` for a device with scannable probes. Many feature members throw, and the
  /// probe, output, display and calibration members are built on the probe cache kept below.
  /// </summary>
  internal class EEComplexDeviceWithProbes: EEDeviceBase<IDeviceConfigScannableProbes>, IEEDevice {
#region fields

    /// <summary>
    /// Sub-module number of the probe bus, taken from the first attribute of the root-probe Modbus
    /// sub-device during Basic initialisation. It stays 0 if no such component is found, and is
    /// passed to every probe-bus and tunnel call.
    /// </summary>
    private byte _modbusSubModuleNr;
    /// <summary>
    /// Local copy of the device's sensor-discovery state. It is read at Basic initialisation and in
    /// `GetProbesAsync`, and written in `SetProbesAsync`. While it is true, outputs and display
    /// lines are read-only, output saves and Modbus-info reads are skipped, and the update timer
    /// rescans probes.
    /// </summary>
    private bool _ProbeDiscovery;
    /// <summary>
    /// Keyed by (class &lt;&lt; 16 | category). Holds the collapsed list of parameter numbers
    /// reported by `GetSupportedParamsAsync`, so that query runs once per class/category pair.
    /// </summary>
    private readonly Dictionary<uint, IEnumerable<byte>> _CachedMaxNumbersOfClassAndCategory = new();
    /// <summary>
    /// Keyed by ((class &lt;&lt; 16 | category) &lt;&lt; 32 | id). Holds the highest parameter
    /// number + 1 seen for that id, which `GetMaxNrOfParams` returns as the slot count.
    /// </summary>
    private readonly Dictionary<ulong, byte> _CachedMaxParamNumbers = new();

    /// <summary>
    /// Empty until Basic initialisation gets a successful hardware configuration.
    /// `GetAnalogOutputsAsync` searches it with `Single`, so each analog output id must match
    /// exactly one component.
    /// </summary>
    private IEnumerable<HardwareComponent> _hardwareComponents = Array.Empty<HardwareComponent>();

    /// <summary>
    /// Serialises async access to `_ProbeListCache` in `UpdateProbeCacheAsync` and
    /// `GetMeasurementValueForCalibrationAsync`. It is disposed in `Dispose`.
    /// </summary>
    private readonly SemaphoreSlim _ProbeListCacheLock = new SemaphoreSlim(1, 1);
    /// <summary>
    /// Last probe list written to or read from the device. `UpdateProbeCacheAsync` replaces it as a
    /// whole, and it is the source of `AvailableDataPoints`.
    /// </summary>
    private IEnumerable<IProbeConfiguration> _ProbeListCache = Array.Empty<IProbeConfiguration>();

#endregion

#region constructor

    private static readonly ILogger Logger = LogManager.GetLogger(nameof(EEComplexDeviceWithProbes));

    /// <summary>
    /// Passes every argument to the base class and adds no state of its own. The probe bus and the
    /// outputs are discovered later, in `InitFeatureAsync`.
    /// </summary>
    public EEComplexDeviceWithProbes(string uniqueID, string modelText, string serialNumber, ushort hwCode, bool isBootloader, bool isNetwork, ITransmissionLayer commInterface, IDeviceConfigScannableProbes deviceConfig)
      : base(uniqueID, modelText, serialNumber, hwCode, isBootloader, isNetwork, commInterface, deviceConfig) {
    }

#endregion

#region properties

    /// <summary>
    /// Together with discovery mode and an initialised Probes feature, this gates the periodic
    /// probe rescan in `UpdateTimerElapsedAsync`.
    /// </summary>
    public override bool ProbeListUpdateEnabled { get; set; }

    /// <summary>
    /// Getting this property always throws `NotSupportedException`. Setting it through
    /// `SetProbeSimulationAsync` throws too.
    /// </summary>
    public IProbeSimulation ProbeSimulationSettings => throw new NotSupportedException($"Feature not supported: {ProbeSimulation.Feature}");

    /// <summary>
    /// Returns the cached flag without asking the device, so it is only as current as the last
    /// init, `GetProbesAsync` or `SetProbesAsync`. It is never null here.
    /// </summary>
    public override bool? SensorDiscoveryOn {
      get {
        return _ProbeDiscovery;
      }
    }

    #endregion

#region IEEDevice Implementation

    #region Features API

    #region I2C

    /// <summary>
    /// Getting any of these three I2C feature properties throws `NotImplementedException`.
    /// </summary>
    public IConstantCurrentHeatingFeature ConstantCurrentHeating => throw new NotImplementedException();
    public IMeasurementModeFeature MeasurementMode => throw new NotImplementedException();
    public IMeasurementModeComplexFeature MeasurementModeComplex => throw new NotImplementedException();

    #endregion I2C



    #region Mpc2221

    /// <summary>
    /// Getting either MCP2221 feature property throws `NotImplementedException`.
    /// </summary>
    public IMeasurementModesFeature Mcp2221MeasurementModes => throw new NotImplementedException();
    public ISensorSettingsFeature Mcp2221SensorSettings => throw new NotImplementedException();

    #endregion MCP



    #region Ethernet

    /// <summary>
    /// Getting any of these three Ethernet base-station properties throws
    /// `NotImplementedException`.
    /// </summary>
    public IBaseStationProbesFeature BaseStationProbes => throw new NotImplementedException();
    public IBaseStationTransmittersFeature BaseStationTransmitters => throw new NotImplementedException();
    public IBaseStationConnectedDevicesFeature BaseStationConnectedDevices => throw new NotImplementedException();

    #endregion



    #endregion Features API

    #region Authentication

    /// <summary>
    /// Sends the password with the level cast to its byte value. Any result code other than Success
    /// is turned into an exception by `Globals.ThrowExecuteCommandFailure`.
    /// </summary>
    public async Task AuthenticateAsync(AuthLevel authLevel, string authPwd) {
      var res = await _protEE31.AuthenticateAsync(new AuthCmdParams(authPwd, (byte)authLevel));
      if (res.Code != EECmdResultCode.Success) {
        Globals.ThrowExecuteCommandFailure(res);
      }
    }

    /// <summary>
    /// Uses the same authenticate command, but its parameters carry both the old and the new
    /// password. A non-success result throws in the same way as `AuthenticateAsync`.
    /// </summary>
    public async Task ChangeAuthAsync(AuthLevel authLevel, string authPwdOld, string authPwdNew) {
      var res = await _protEE31.AuthenticateAsync(new AuthCmdParams(authPwdOld, authPwdNew, (byte)authLevel));
      if (res.Code != EECmdResultCode.Success) {
        Globals.ThrowExecuteCommandFailure(res);
      }
    }

    #endregion

    #region AnalogOut


    /// <summary>
    /// Builds one configuration per id in `_analogOutputIds`, which Basic initialisation fills.
    /// Every output shares one snapshot of `AvailableDataPoints`, taken before the loop. The first
    /// output read acts as the reference that later outputs copy shared settings from.
    /// </summary>
    public async Task<IReadOnlyCollection<IAnalogOutputConfiguration>> GetAnalogOutputsAsync() {
      var availableDataPoints = AvailableDataPoints;
      var result = new List<AnalogOutputConfiguration>();
      foreach (var id in _analogOutputIds) {
        // `Single` throws if zero or several RelayOut/AnalogOut components carry this id as their
        // first attribute.
        var hardwareComponent = _hardwareComponents.Single(c => c.Component == (byte)DeviceHardwareComponent.RelayOut && c.Category == (byte)RelayType.AnalogOut && c.Attributes[0] == id);
        var analogOutput = new AnalogOutputConfiguration(id) {
          AvailableDataPoints = availableDataPoints,
          IsReadOnly = _ProbeDiscovery
        };
        // Mode switching is offered only when the device config enables analog-output mode
        // selection and the matching hardware component has type MB. Outputs are also read-only
        // while discovery is on.
        await analogOutput.ReadFromDeviceAsync(_protEE31, new OptionalReadFeatureData {
          AvailableDataPoints = availableDataPoints,
          DataPointSelector = conf => (byte)conf.Id,
          DeviceConfiguration = _deviceConfig,
          ProbeDiscovery = _ProbeDiscovery,
          SupportsChangeMode = _deviceConfig.EnableAnalogOutputModeSelection && hardwareComponent.Type == (byte)DeviceType.MB
        });
        // Applies only from the second output on, so the first output's mode and data point are
        // never overwritten.
        if (result.Count > 0 && analogOutput != result.First()) {
          if (_deviceConfig.ShareAnalogOutputMode) {
            analogOutput.Mode = result.First().Mode;
          }
          if (_deviceConfig.ShareAnalogOutputMeasurandUnit || _deviceConfig.ShareAnalogOutputUnitSystem) {
            analogOutput.SelectedDataPoint = result.First().GetDataPointOfSharedMeasurandOrUnitSystem(analogOutput);
          }
          // Links each later output to the first, and the first back to the newest one. With three
          // outputs, the first ends up linked to the third, and the second and third each link to
          // the first.
          if (_deviceConfig.OutputsNeedDifferentMeasurands) {
            analogOutput.OutputNeedsDifferentMeasurand = result.First();
            result.First().OutputNeedsDifferentMeasurand = analogOutput;
          }
        }
        result.Add(analogOutput);
      }

      return result;
    }

    #endregion AnalogOut

    #region CustomerInterface

    public ICustomerInterfaceSettings GetCustomerInterfaceSettings() {
      throw new NotSupportedException($"Feature not supported: {DeviceFeature.CustomerInterfaceSettings}");
    }

    #endregion CustomerInterface

    #region Display

    /// <summary>
    /// Reads each display slot from current storage, from 0 up to `MaxNrOfDisplayLines - 1`. Slots
    /// whose read fails are skipped silently, so list positions need not equal slot numbers. A
    /// line's data point is null when its stored index matches no available data point.
    /// </summary>
    public async Task<(IDisplaySettings displaySettings, IReadOnlyCollection<IDisplayWindowLine> displayedLines)> GetDisplaySettingsAsync() {
      var availableDataPoints = AvailableDataPoints;
      var listLines = new List<DisplayWindowLine>();

      for (byte nr = 0; nr < _deviceConfig.MaxNrOfDisplayLines; nr++) {
        var lineResult = await _protEE31.GetDisplayWindowSlotConfigAsync(new GetDisplaySlotConfigCmdParams(nr, ConfigStorageType.Current));
        if (lineResult.Code == EECmdResultCode.Success) {
          var line = new DisplayWindowLine {
            AvailableDataPoints = availableDataPoints,
            SelectedDataPoint = availableDataPoints.FirstOrDefault(dp => dp.Id == lineResult.DpIdx),
            Enabled = lineResult.Enabled,
            Precision = lineResult.Precision,
            IsReadOnly = _ProbeDiscovery
          };
          listLines.Add(line);
        }
      }

      // Unlike the per-slot reads, a failed window-config read throws.
      var config = await _protEE31.GetDisplayWindowConfigAsync();
      config.ThrowOnFailure();

      var dispSettings = new DisplaySettings {
        Active = config.Active,
        AvailablePrecisionsPerMeasurand = new ReadOnlyDictionary<MVCode, int[]>(_deviceConfig.DisplayAvailablePrecisions),
        AvailableModes = _deviceConfig.DisplayModes
      };
      // The returned settings must stay a `DisplaySettings` instance, because
      // `SetDisplaySettingsAsync` casts them back to that type.
      await dispSettings.LoadFromDeviceAsync(_protEE31, _deviceConfig);

      return (dispSettings, listLines);
    }

    #endregion Display

    #region Probes

    /// <summary>
    /// Reads, in order, the retry count (byte) and the timeout (UInt16) from the mode-config
    /// indices given by the device config, then the RS485 parameters of the probe sub-module, then
    /// the discovery state. Any failed step throws. The probe list is then read from the device but
    /// not stored in the probe cache here.
    /// </summary>
    public override async Task<(IProbeSettings probeSettings, IReadOnlyCollection<IProbeConfiguration> probeList)> GetProbesAsync() {
      // get common probe settings
      var probeSettings = new ProbeSettings(_deviceConfig);
      var resModeConf = await _protEE31.GetModeConfAsync(new GetModeConfCmdParams(_deviceConfig.ModeConfIndex[ConfigurableMode.GlobalProbeRetries]));
      resModeConf.ThrowOnFailure();
      probeSettings.NrOfRetries = resModeConf.Value.Byte;

      resModeConf = await _protEE31.GetModeConfAsync(new GetModeConfCmdParams(_deviceConfig.ModeConfIndex[ConfigurableMode.GlobalProbeTimeoutMs]));
      resModeConf.ThrowOnFailure();
      probeSettings.TimeoutMs = resModeConf.Value.UInt16;

      var resRS485 = await _protEE31.GetCommunicationParamsAsync(_modbusSubModuleNr);
      resRS485.ThrowOnFailure();
      probeSettings.RS485Settings = new CommunicationSettings(_deviceConfig) { ComPortSettings = resRS485.ComSettings };

      var resDisc = await _protEE31.GetSensorDiscoveryAsync();
      resDisc.ThrowOnFailure();
      // Refreshes `_ProbeDiscovery` as a side effect, so later output and display reads use the
      // device's current discovery state.
      probeSettings.SensorDiscoveryOn = _ProbeDiscovery = resDisc.DiscoveryOn;

      // get probe settings
      var probeList = await ProbeFactory.ReadProbeConfigsFromDeviceAsync(_protEE31, _deviceConfig, _ProbeDiscovery, _modbusSubModuleNr, true);

      return (probeSettings, probeList);
    }

    /// <summary>
    /// Looks the probe up by model text. If the feature exists, it fills and returns the per-probe
    /// feature object provided by `ProbeFeatures`; otherwise it throws `NotSupportedException`.
    /// </summary>
    public override async Task<IStatusInformation> GetProbeStatusInformationAsync(IProbeConfiguration probe) {
      ThrowIfInitializing();

      if (ProbeFeatures.IsAvailable(probe.ModelText, DeviceFeature.StatusInformation, out var probeDeviceConfig)) {
        await ProbeFeatures.ReadFeatureAsync(probeDeviceConfig.StatusInformation, probe.BusAddr, _protEE31, _deviceConfig, _modbusSubModuleNr);
        return probeDeviceConfig.StatusInformation;
      }

      throw new NotSupportedException($"Feature not supported: {DeviceFeature.StatusInformation}");
    }

    /// <summary>
    /// Same pattern as `GetProbeStatusInformationAsync`, here for the water-content parameters.
    /// </summary>
    public override async Task<IWaterContentParamsAB> GetProbeWaterContentParamsAsync(IProbeConfiguration probe) {
      ThrowIfInitializing();

      if (ProbeFeatures.IsAvailable(probe.ModelText, DeviceFeature.WaterContentParams, out var probeDeviceConfig)) {
        await ProbeFeatures.ReadFeatureAsync(probeDeviceConfig.WaterContentParams, probe.BusAddr, _protEE31, _deviceConfig, _modbusSubModuleNr);
        return probeDeviceConfig.WaterContentParams;
      }

      throw new NotSupportedException($"Feature not supported: {DeviceFeature.WaterContentParams}");
    }

    /// <returns>True on success, false if communication error occured.</returns>
    public override async Task<bool> GetProbeModbusPropertiesAsync(IProbeConfiguration probe, bool checkCommunicationOnly) {
      ThrowIfInitializing();

      // Collects the ids of the cached data points that belong to this probe's bus address.
      var agcDataIds = AvailableDataPoints
        .Where(dp => dp.ProbeId == probe.BusAddr)
        .Select(dp => dp.Id)
        .ToArray();
      bool commError = false;
      if (agcDataIds.Length > 0) {
        // Each data point id is offset by 70 before being requested; for example, id 3 is
        // requested as 73. A probe with no cached data points skips this check and counts as
        // reachable.
        var res = await _protEE31.GetDataAsync(new GetDataCmdParams(agcDataIds.Select(x => ((byte)(70 + x))).ToArray()));
        // A non-success reply, or any value equal to the `CommError` return value, marks the probe
        // as unreachable.
        if (res.Code != EECmdResultCode.Success ||
            res.Values.Any(x => x == (float)EplusEEReturnValues.CommError)) {
          commError = true;
        }
      }
      // Modbus details are fetched only for a full (not check-only) request, when the probe
      // answered, and outside discovery mode.
      if (!checkCommunicationOnly && !commError && !_ProbeDiscovery) {
        await ProbeFactory.ReadProbeModbusInfosAsync(new[] { probe }, _protEE31, _deviceConfig, _modbusSubModuleNr);
      }
      return !commError;
    }

    #endregion Probes

    #region RelayOut

    /// <summary>
    /// Builds one configuration per id in `_relayOutputIds`. In discovery mode, outputs are
    /// read-only and their measurement-range check is disabled.
    /// </summary>
    public async Task<IReadOnlyCollection<IRelayOutputConfiguration>> GetRelayOutputsAsync() {
      var availableDataPoints = AvailableDataPoints;
      var result = new List<RelayOutputConfiguration>();
      foreach (var id in _relayOutputIds) {
        var relayOutput = new RelayOutputConfiguration(id) {
          AvailableDataPoints = availableDataPoints,
          IsReadOnly = _ProbeDiscovery,
          CheckMeasurementRangeMode = _ProbeDiscovery ? CheckOutputMeasurementRangeMode.None : CheckOutputMeasurementRangeMode.Check,
        };
        await relayOutput.ReadFromDeviceAsync(_protEE31, new OptionalReadFeatureData {
          AvailableDataPoints = availableDataPoints,
          DataPointSelector = conf => (byte)conf.Id,
          DeviceConfiguration = _deviceConfig
        });
        result.Add(relayOutput);
      }

      return result;
    }

    #endregion RelayOut

    #region SensingElement

    public Task<ISensingElement> GetSensingElementSettingsAsync() {
      throw new NotSupportedException($"Feature not supported: {DeviceFeature.SensingElement}");
    }

    #endregion SensingElement



    /// <summary>
    /// Availability depends only on the probe's model text, through the same lookup used by the
    /// feature getters.
    /// </summary>
    public override bool IsProbeFeatureAvailable(IProbeConfiguration probe, DeviceFeature feature) {
      return ProbeFeatures.IsAvailable(probe.ModelText, feature, out _);
    }

#region Setters

    /// <summary>
    /// `displaySettings` must be a `DisplaySettings` instance, since the `as` cast below is
    /// dereferenced directly. Active is written only when it has a value.
    /// </summary>
    public async Task SetDisplaySettingsAsync(IDisplaySettings displaySettings, IReadOnlyCollection<IDisplayWindowLine> displayWindowLines) {
      ThrowIfInitializing();

      if (displaySettings.Active != null) {
        var result = await _protEE31.SetDisplayWindowConfigAsync(new SetDisplayConfigCmdParams(displaySettings.Active.Value));
        result.ThrowOnFailure();
      }
      await (displaySettings as DisplaySettings).SaveToDeviceAsync(_protEE31);

      byte lineCount = 0;
      // Drops lines without a data point, puts enabled lines first (descending on bool puts true
      // first), and writes them to slots 0, 1, 2, ... in that order. The lines must be
      // `DisplayWindowLine` instances.
      foreach (var line in displayWindowLines.Where(x => x.SelectedDataPoint != null).OrderByDescending(x => x.Enabled).Cast<DisplayWindowLine>()) {
        var result = await _protEE31.SetDisplayWindowSlotConfigAsync(new SetDisplaySlotConfigCmdParams(lineCount++, line.Enabled, (byte)line.SelectedDataPoint.Id, MVVariant.Current, line.Precision));
        result.ThrowOnFailure();
      }
      // Invalidates the remaining slots, but only up to the number of lines passed in. For
      // example, with 4 lines of which one has no data point, slots 0–2 are written and slot 3 is
      // invalidated.
      while (lineCount < displayWindowLines.Count) {
        var result = await _protEE31.SetDisplayWindowSlotConfigAsync(QuaviTra.NetStd.Communication.Protocol.Commands.SetDisplaySlotConfigCmdParams.InvalidateDisplaySlot(lineCount++));
        result.ThrowOnFailure();
      }
    }

    /// <summary>
    /// When `probeSettings` is null, only the probe list is written, and when `probeList` is null,
    /// only the settings are. Settings are written before the list limits are checked, so an
    /// out-of-range list still leaves the new settings on the device.
    /// </summary>
    public override async Task SetProbesAsync(IProbeSettings probeSettings, IReadOnlyCollection<IProbeConfiguration> probeList) {
      ThrowIfInitializing();

      byte nr;
      if (probeSettings != null) {
        (await _protEE31.SetModeConfAsync(new SetModeConfCmdParams(_deviceConfig.ModeConfIndex[ConfigurableMode.GlobalProbeRetries], new EE31Value { Byte = (byte)probeSettings.NrOfRetries }))).ThrowOnFailure();
        (await _protEE31.SetModeConfAsync(new SetModeConfCmdParams(_deviceConfig.ModeConfIndex[ConfigurableMode.GlobalProbeTimeoutMs], new EE31Value { UInt16 = (ushort)probeSettings.TimeoutMs }))).ThrowOnFailure();

        (await _protEE31.SetCommunicationParamsAsync(
          ComParamBitsFactory.GetBaudrateBits(probeSettings.RS485Settings.ComPortSettings),
          ComParamBitsFactory.GetDataBits(probeSettings.RS485Settings.ComPortSettings),
          ComParamBitsFactory.GetParityBits(probeSettings.RS485Settings.ComPortSettings),
          ComParamBitsFactory.GetStopBits(probeSettings.RS485Settings.ComPortSettings),
          _modbusSubModuleNr
        )).ThrowOnFailure();

        (await _protEE31.SetSensorDiscoveryAsync(new SetSensorDiscoveryCmdParams(probeSettings.SensorDiscoveryOn))).ThrowOnFailure();

        // Switching discovery from on to off copies the current display, output, probe and
        // data-point configuration from current storage back through the set commands.
        if (!probeSettings.SensorDiscoveryOn && _ProbeDiscovery) {
          // save current settings and configs to persistent storage
          var resDispConf = await _protEE31.GetDisplayWindowConfigAsync();
          // Display slots are copied only when the window config can be read and the display is
          // active. A failed slot read or write after that throws.
          if (resDispConf.Code == EECmdResultCode.Success && resDispConf.Active) {
            Logger.LogDebug("Saving display settings to persistent storage");
            for (nr = 0; nr < _deviceConfig.MaxNrOfDisplayLines; nr++) {
              var resSlotConf = await _protEE31.GetDisplayWindowSlotConfigAsync(new GetDisplaySlotConfigCmdParams(nr, ConfigStorageType.Current));
              resSlotConf.ThrowOnFailure();

              (await _protEE31.SetDisplayWindowSlotConfigAsync(new SetDisplaySlotConfigCmdParams(nr, resSlotConf.Enabled, resSlotConf.DpIdx, resSlotConf.Variant, resSlotConf.Precision))).ThrowOnFailure();
            }
          }
          else {
            Logger.LogDebug("Skip saving display settings to persistent storage - display not available");
          }

          // The save overrides below do nothing while discovery is on, so the flag is cleared
          // before the outputs are copied.
          _ProbeDiscovery = false;
          if (_analogOutputIds.Count > 0) {
            Logger.LogDebug("Saving analog output settings to persistent storage");
            var analogOutputs = await GetAnalogOutputsAsync();
            await SaveAnalogOutputsToDeviceAsync(analogOutputs);
          }
          else {
            Logger.LogDebug("Skip saving analog output settings to persistent storage - no analog outputs available");
          }

          if (_relayOutputIds.Count > 0) {
            Logger.LogDebug("Saving relay output settings to persistent storage");
            var relayOutputs = await GetRelayOutputsAsync();
            await SaveRelayOutputsToDeviceAsync(relayOutputs);
          }
          else {
            Logger.LogDebug("Skip saving relay output settings to persistent storage - no analog outputs available");
          }

          Logger.LogDebug("Saving probe and datapoint configurations to persistent storage");
          // Copies every probe slot up to the configured maximum, including slots that hold no
          // probe.
          for (nr = 0; nr < _deviceConfig.MaxNrOfProbes; nr++) {
            var res = await _protEE31.GetProbeConfigAsync(new GetProbeConfigCmdParams(nr, ConfigStorageType.Current));
            res.ThrowOnFailure();

            (await _protEE31.SetProbeConfigAsync(new SetProbeConfigCmdParams(nr, res.BusAddr, res.NrOfRetries, res.TimeoutMs))).ThrowOnFailure();
          }
          for (nr = 0; nr < _deviceConfig.MaxNrOfDatapoints; nr++) {
            var res = await _protEE31.GetDataPointConfigAsync(new GetDataPointConfigCmdParams(nr, ConfigStorageType.Current));
            res.ThrowOnFailure();

            // Data-point slots with an Invalid source type are not rewritten.
            if ((byte)res.SourceType != (byte)ModbusRegisterType.Invalid) {
              (await _protEE31.SetDataPointConfigAsync(new SetDataPointConfigCmdParams(nr, res.ProbeID, res.SourceType, res.FuncCode, res.SourceRegAddr, res.RequestIntervalMs, res.DataType, res.ScaleFactor, res.WarningMin, res.WarningMax, res.LimitHysteresis, res.Unit))).ThrowOnFailure();
            }
          }

        } else if (probeSettings.SensorDiscoveryOn && !_ProbeDiscovery) {
          // Switching discovery from off to on replaces the caller's list with an empty one. Every
          // probe and data-point slot is then invalidated below, and the cache becomes empty.
          probeList = Array.Empty<IProbeConfiguration>();
        }

        // The flag is updated only after the branches above, because they depend on the old
        // discovery state.
        _ProbeDiscovery = probeSettings.SensorDiscoveryOn;
      }

      // Both limits are checked before any probe or data-point slot is written.
      if (probeList != null) {
        if (probeList.Count > _deviceConfig.MaxNrOfProbes) {
          throw new ArgumentOutOfRangeException(nameof(probeList), $"Number of probes exeeds limit ({_deviceConfig.MaxNrOfProbes})");
        }
        if (probeList.SelectMany(x => x.DataPointList).Count() > _deviceConfig.MaxNrOfDatapoints) {
          throw new ArgumentOutOfRangeException(nameof(probeList), $"Number of datapoints exeeds limit ({_deviceConfig.MaxNrOfDatapoints})");
        }

        // Probe slot numbers follow list order, and data-point ids run on across probes. For
        // example, probes with 2 and 3 data points give probe 0 ids 0–1 and probe 1 ids 2–4.
        nr = 0;
        byte dpCount = 0;
        foreach (var probeConf in probeList) {
          (await _protEE31.SetProbeConfigAsync(new SetProbeConfigCmdParams(nr, probeConf.BusAddr, (byte)(probeConf.NrOfRetriesOverride ?? 0), (ushort)(probeConf.TimeoutMsOverride ?? 0)))).ThrowOnFailure();
          // Mutates the caller's data-point objects, which must be `DataPointConfiguration`
          // instances. Each one's `Id`, `ProbeId` (set to the bus address) and `RequestIntervalMs`
          // are overwritten.
          foreach (var dp in probeConf.DataPointList.Cast<DataPointConfiguration>()) {
            dp.Id = dpCount;
            dp.ProbeId = probeConf.BusAddr;
            // The request interval is always reset: 1000 ms by default, 500 ms for humidity and
            // temperature, and 5000 ms for pressure, mass flow and volume flow. Any value the
            // caller set is discarded.
            dp.RequestIntervalMs = 1000;
            switch (dp.Measurand.GetClass()) {
              case MVClass.humidity:
              case MVClass.temperature:
                dp.RequestIntervalMs = 500;
                break;
              case MVClass.pressure:
              case MVClass.massFlow:
              case MVClass.volumeFlow:
                dp.RequestIntervalMs = 5000;
                break;
            }
            // Register numbers are 1-based, from 1 to 65535, and are sent 0-based, so register 1
            // goes out as 0. An invalid number throws after earlier slots have already been
            // written.
            if (dp.RegisterNumber < 1 || dp.RegisterNumber > UInt16.MaxValue) {
              throw new IndexOutOfRangeException($"{nameof(dp.RegisterNumber)} has to be >0 and <={UInt16.MaxValue}");
            }
            var registerNumber = (ushort)(dp.RegisterNumber - 1);
            (await _protEE31.SetDataPointConfigAsync(new SetDataPointConfigCmdParams(
              dpCount++, nr, dp.SourceType, dp.FuncCode, registerNumber, dp.RequestIntervalMs.GetValueOrDefault(1000), dp.DataType, dp.ScaleFactor,
              dp.WarningMin, dp.WarningMax, dp.LimitHysteresis, dp.Measurand))).ThrowOnFailure();
          }
          nr++;
        }
        // Invalidates every unused data-point slot, then every unused probe slot, so no stale
        // configuration remains on the device.
        while (dpCount < _deviceConfig.MaxNrOfDatapoints) {
          (await _protEE31.SetDataPointConfigAsync(QuaviTra.NetStd.Communication.Protocol.Commands.SetDataPointConfigCmdParams.InvalidateDataPoint(dpCount++))).ThrowOnFailure();
        }
        while (nr < _deviceConfig.MaxNrOfProbes) {
          (await _protEE31.SetProbeConfigAsync(QuaviTra.NetStd.Communication.Protocol.Commands.SetProbeConfigCmdParams.InvalidateProbe(nr++))).ThrowOnFailure();
        }

        // Modbus details are read only outside discovery. The cache update that follows raises
        // change events only when the list differs from the cached one.
        if (!_ProbeDiscovery) {
          await ProbeFactory.ReadProbeModbusInfosAsync(probeList, _protEE31, _deviceConfig, _modbusSubModuleNr);
        }

        await UpdateProbeCacheAsync(probeList);
      }
    }

    public Task SetDifferentialPressureApplicationSettingsAsync(IDifferentialPressureApplications applicationSettings) {
      throw new NotImplementedException($"Feature not supported: {DeviceFeature.DifferentialPressureApplications}");
    }

    public Task SetCustomerInterfaceSettingsAsync(ICustomerInterfaceSettings interfaceSettings) {
      throw new NotSupportedException($"Feature not supported: {DeviceFeature.CustomerInterfaceSettings}");
    }

    public Task SetSensingElementSettingsAsync(ISensingElement sensingElement) {
      throw new NotSupportedException($"Feature not supported: {DeviceFeature.SensingElement}");
    }

    public Task SetProbeSimulationAsync(IProbeSimulation probeSimulation) {
      throw new NotSupportedException($"Feature not supported: {ProbeSimulation.Feature}");
    }

    /// <summary>
    /// `waterContentParams` is passed on after an `as` cast to `WaterContentParamsAB`, so a
    /// different implementation reaches `WriteFeatureAsync` as null.
    /// </summary>
    public override async Task SetProbeWaterContentParamsAsync(IProbeConfiguration probe, IWaterContentParamsAB waterContentParams) {
      ThrowIfInitializing();

      await ProbeFeatures.WriteFeatureAsync(waterContentParams as WaterContentParamsAB, probe.BusAddr, _protEE31, _deviceConfig, _modbusSubModuleNr);
    }

#endregion Setters

#endregion IEEDevice Implementation

#region Dispose

    /// <summary>
    /// The base is disposed first, then the probe-cache semaphore, and only when disposing.
    /// </summary>
    protected override void Dispose(bool disposing) {
      base.Dispose(disposing);
      if (disposing) {
        _ProbeListCacheLock?.Dispose();
      }
    }

#endregion Dispose

#region internal base methods

    /// <summary>
    /// Silences Modbus polling for the whole scan and re-enables it in the outer finally. Each data
    /// point's probe is switched to EE31 slave mode for tunnelled reads and switched back in the
    /// inner finally, even after a `continue`. Probes that fail, unsupported models and undefined
    /// calibration codes are skipped rather than thrown.
    /// </summary>
    protected override async Task<IEnumerable<CalibrationData>> GetCalibrationDataAsync() {
      var availableDataPoints = AvailableDataPoints;
      var calibDatas = new List<CalibrationData>();
      try {
        await TunnelHelper.SilenceModbusCommunicationAsync(_protEE31, _deviceConfig, true);
        var dictBusAddrToModelText = new Dictionary<byte, string>();

        foreach (var dp in availableDataPoints) {
          // A null data point or `ProbeId` throws here, before the probe is switched. The outer
          // finally still re-enables polling.
          var busAddr = dp?.ProbeId ?? throw new ArgumentNullException(nameof(dp), $"{nameof(dp)} and {nameof(dp.ProbeId)} MUST NOT be null");
          try {
            var protRes = await TunnelHelper.SwitchProtocolAsync(_protEE31, busAddr, BusProtocolType.EE31Slave, _modbusSubModuleNr);
            if (protRes.Code != EECmdResultCode.Success) {
              Logger.LogError("Probe ({busAddr}) communication failed.", busAddr);
              continue;
            }

            // Model texts are cached per bus address only for the length of this call, so a probe
            // with several data points is asked once.
            if (!dictBusAddrToModelText.TryGetValue(busAddr, out var modelText)) {
              var res = await _protEE31.TunneledEE31DataAsync<GetModelTextCmdResult>(_modbusSubModuleNr, busAddr, new GetModelTextCmdParams());
              if (res.Code != EECmdResultCode.Success) {
                Logger.LogError("Unable to get probe ({busAddr}) model text via EE31 tunnel.", busAddr);
                continue;
              }
              modelText = res.ModelText;
              dictBusAddrToModelText.Add(busAddr, modelText);
            }
            if (!_deviceConfig.SupportsCalibration.Contains(modelText)) {
              if (Logger.IsEnabled(LogLevel.Debug)) {
                Logger.LogDebug("Calibration not supported for probe {modelText}", modelText);
              }
              continue;
            }

            var calib = new CalibrationData(new[] { dp.Measurand }, dp);
            var mvCodeForCalib = calib.CalibrationMVCode;
            if (mvCodeForCalib == MVCode.not_defined) {
              continue;
            }

            var result = await _protEE31.TunneledEE31DataAsync<GetCalibrationOffsetGainCmdResult>(_modbusSubModuleNr, busAddr, new GetCalibrationOffsetGainCmdParams(mvCodeForCalib));
            var resultDate = await _protEE31.TunneledEE31DataAsync<GetCalibrationDateCmdResult>(_modbusSubModuleNr, busAddr, new GetCalibrationDateCmdParams(mvCodeForCalib));
            // A data point is added only when both the offset/gain read and the date read succeed.
            if (result.Code != EECmdResultCode.Success || resultDate.Code != EECmdResultCode.Success) {
              continue;
            }
            calib.Offset = result.Offset;
            calib.Gain = result.Gain;
            calib.LowerPt = result.LowerPt;
            calib.UpperPt = result.UpperPt;
            calib.Timestamp = resultDate.CalibrationDate;
            calibDatas.Add(calib);
          }
          finally {
            await TunnelHelper.SwitchProtocolAsync(_protEE31, busAddr, BusProtocolType.EESensor, _modbusSubModuleNr);
          }
        }
      }
      finally {
        await TunnelHelper.SilenceModbusCommunicationAsync(_protEE31, _deviceConfig, false);
      }
      return calibDatas;
    }

    /// <summary>
    /// Values here are addressed by data-point index, so the id is returned as a byte, and 0 for a
    /// null data point or null `Id`.
    /// </summary>
    protected override byte GetMVCodeOrIndex(IDataPointConfiguration dp) {
      return (byte)(dp?.Id ?? 0);
    }

    /// <summary>
    /// Prefers the cached probe's data point whose measurand equals the calibration code. Otherwise
    /// it reads the given data point. It returns null on a failed read, and converts the value when
    /// the measurands differ.
    /// </summary>
    protected override async Task<double?> GetMeasurementValueForCalibrationAsync(IDataPointConfiguration dataPoint, MVCode mvCodeForCalib) {
      MVCode mvCodeForDataPoint;

      // Do not check for null values of ProbeId, FuncCode, SourceType, SourceRegAddr or Measurand, as those have already been dereferenced in CalibrationData constructor
      await _ProbeListCacheLock.WaitAsync();
      double value;
      try {
        var probe = _ProbeListCache.FirstOrDefault((p) => p.BusAddr == dataPoint.ProbeId);
        var dp = probe?.DataPointList.FirstOrDefault(x => x.Measurand == mvCodeForCalib);
        // Falls back to the given data point's id when the probe or matching data point is not in
        // the cache.
        var res = await _protEE31.GetMeasurementValueAsync(new GetMeasValueCmdParams(new[] { (byte)(dp?.Id ?? dataPoint.Id) }));
        if (res.Code != EECmdResultCode.Success) {
          return null;
        }
        mvCodeForDataPoint = dp?.Measurand ?? dataPoint.Measurand;
        value = res.Values.First();
      }
      finally {
        _ProbeListCacheLock.Release();
      }

      // The conversion runs after the semaphore is released. An `ArgumentException` from the
      // converter, such as for an unconvertible measurand pair, yields null.
      if (mvCodeForDataPoint != mvCodeForCalib) {
        try {
          value = MVConverter.ConvertMeasurement(mvCodeForDataPoint, mvCodeForCalib, value);
        }
        catch (ArgumentException) {
          return null;
        }
      }

      return value;
    }

    /// <summary>
    /// Runs base initialisation first. Basic does all the hardware discovery. The listed output,
    /// probe and live-value features are only marked done, and features not listed are left
    /// untouched.
    /// </summary>
    protected override async Task InitFeatureAsync(DeviceFeature feature, IDeviceFeatureInitData data) {
      await base.InitFeatureAsync(feature, data);

      switch (feature) {
        case DeviceFeature.Basic: {
            var res = await _protEE31.GetHardwareConfAsync();
            if (res.Code == EECmdResultCode.Success) {
              _hardwareComponents = res.ComponentList;
              // A relay counts only if its output-config read succeeds, reports a relay part, is
              // not flagged NotAvailable and is not inactive. Its id is the component's first
              // attribute.
              foreach (var relayId in _hardwareComponents.Where(c => c.Component == (byte)DeviceHardwareComponent.RelayOut && c.Category == (byte)RelayType.Relay).Select(c => c.Attributes[0])) {
                var get = await _protEE31.GetOutputConfigAsync(new GetOutputConfigCmdParams(relayId));
                if (get.Code == EECmdResultCode.Success && get.RelayOut != null && !get.RelayOut.NotAvailable && !get.Inactive) {
                  _relayOutputIds.Add(relayId);
                  AvailableFeatures.Add(DeviceFeature.RelayOutputs);
                }
              }
              foreach (var relayId in _hardwareComponents.Where(c => c.Component == (byte)DeviceHardwareComponent.RelayOut && c.Category == (byte)RelayType.AnalogOut).Select(c => c.Attributes[0])) {
                var get = await _protEE31.GetOutputConfigAsync(new GetOutputConfigCmdParams(relayId));
                // An analog output needs a successful read with an analog part and must not be
                // inactive. Both analog feature flags are then added.
                if (get.Code == EECmdResultCode.Success && get.AnalogOut != null && !get.Inactive) {
                  _analogOutputIds.Add(relayId);
                  AvailableFeatures.Add(DeviceFeature.AnalogOutputs);
                  AvailableFeatures.Add(DeviceFeature.AnalogOutputInformation);
                }
              }

              // The probe bus exists only if a Modbus sub-device component has undefined category,
              // root-probe type and at least one attribute.
              var probeHwTypeComponent = _hardwareComponents.FirstOrDefault(mb => mb.Component == (byte)DeviceHardwareComponent.ModbusSubdevice && mb.Category == (byte)DeviceCategory.Undefined && mb.Type == (byte)SubdeviceType.RootProbe);
              if (probeHwTypeComponent != null && probeHwTypeComponent.Attributes.Count > 0) {
                // ProbeBus
                AvailableFeatures.Add(DeviceFeature.Probes);
                _modbusSubModuleNr = probeHwTypeComponent.Attributes.ElementAt(0);
                // The discovery state is taken from this reply without checking its result code.
                _ProbeDiscovery = (await _protEE31.GetSensorDiscoveryAsync()).DiscoveryOn;
                var probeList = await ProbeFactory.ReadProbeConfigsFromDeviceAsync(_protEE31, _deviceConfig, _ProbeDiscovery, _modbusSubModuleNr, false);
                await UpdateProbeCacheAsync(probeList);
              }
            }
            else {
              // Basic is still marked done below, so the device continues with no outputs or
              // probes registered.
              Logger.LogError("Failed to get current hardware configuration. Some features might be unavailable.");
            }
            SetFeatureInitDone(DeviceFeature.Basic);
            return;
          }
        case DeviceFeature.AnalogOutputs:
        case DeviceFeature.AnalogOutputInformation:
        case DeviceFeature.RelayOutputs:
        case DeviceFeature.Probes:
        case DeviceFeature.LiveValues: {
            SetFeatureInitDone(feature);
            break;
          };
      }
    }

    /// <summary>
    /// Inside `_MeasurementValuesLock`, requests all data-point ids in one command. Each reply
    /// value goes to the entry whose id is at the same position in the request. A failed request
    /// leaves every value unchanged.
    /// </summary>
    protected override async Task MeasurementTimerElapsedAsync() {
      await _MeasurementValuesLock.WaitAsync();
      try {
        var listDpId = _MeasurementValues.Where(m => m.DataPoint != null).Select(p => (byte)p.DataPoint.Id).ToList();
        if (listDpId.Count > 0) {
          var res = await _protEE31.GetMeasurementValueAsync(new GetMeasValueCmdParams(listDpId.ToArray()));
          if (res.Code == EECmdResultCode.Success) {
            foreach (var probe in _MeasurementValues) {
              int mvIndex = listDpId.IndexOf((byte)probe.DataPoint.Id);
              // Entries whose id is not in the request get NaN. Duplicate ids all take the first
              // matching position.
              probe.CurrentValue = mvIndex < 0 ? double.NaN : res.Values.ElementAt(mvIndex);
            }
          }
        }
      }
      finally {
        _MeasurementValuesLock.Release();
      }
    }

    /// <summary>
    /// Does nothing while discovery is on, which is why `SetProbesAsync` clears the flag before
    /// saving.
    /// </summary>
    protected override async Task SaveAnalogOutputsToDeviceAsync(IReadOnlyCollection<IAnalogOutputConfiguration> analogOutputList) {
      if (!_ProbeDiscovery) {
        await base.SaveAnalogOutputsToDeviceAsync(analogOutputList);
      }
    }

    /// <summary>
    /// Does nothing while discovery is on, like `SaveAnalogOutputsToDeviceAsync`.
    /// </summary>
    protected override async Task SaveRelayOutputsToDeviceAsync(IReadOnlyCollection<IRelayOutputConfiguration> relayOutputList) {
      if (!_ProbeDiscovery) {
        await base.SaveRelayOutputsToDeviceAsync(relayOutputList);
      }
    }

    /// <summary>
    /// Silences polling, switches the probe to EE31 slave mode, then writes offset/gain and the
    /// date through the tunnel. A failed offset/gain write is logged and thrown, while a failed
    /// date write is only logged. The finally restores the protocol and then polling, in reverse
    /// order.
    /// </summary>
    protected override async Task SetCalibrationDataAsync(IDataPointConfiguration dataPoint, MVCode mvCodeForCalib, float offset, float gain, float lower, float upper, DateTime date) {
      // A null data point or `ProbeId` throws before polling is touched.
      var busAddr = dataPoint?.ProbeId ?? throw new ArgumentNullException(nameof(dataPoint), $"{nameof(dataPoint)} and {nameof(dataPoint.ProbeId)} MUST NOT be null");
      try {
        await TunnelHelper.SilenceModbusCommunicationAsync(_protEE31, _deviceConfig, true);
        await TunnelHelper.SwitchProtocolAsync(_protEE31, busAddr, BusProtocolType.EE31Slave, _modbusSubModuleNr);
        var result = await _protEE31.TunneledEE31DataAsync<EECmdResultBase>(_modbusSubModuleNr, busAddr, new SetCalibrationOffsetGainCmdParams(mvCodeForCalib, offset, gain, lower, upper));
        if (result.Code != EECmdResultCode.Success) {
          Logger.LogWarning("Unable to set calibration data for {mvCodeForCalib} ({offset:F2}, {gain:F2}, {lower:F2}, {upper:F2})", mvCodeForCalib, offset, gain, lower, upper);
          result.ThrowOnFailure();
        }
        result = await _protEE31.TunneledEE31DataAsync<EECmdResultBase>(_modbusSubModuleNr, busAddr, new SetCalibrationDateCmdParams(mvCodeForCalib, date));
        if (result.Code != EECmdResultCode.Success) {
          Logger.LogWarning("Unable to set calibration date for {mvCodeForCalib} ({date})", mvCodeForCalib, date);
        }
      }
      finally {
        await TunnelHelper.SwitchProtocolAsync(_protEE31, busAddr, BusProtocolType.EESensor, _modbusSubModuleNr);
        await TunnelHelper.SilenceModbusCommunicationAsync(_protEE31, _deviceConfig, false);
      }
    }

    /// <summary>
    /// Rescans only when Probes is initialised, discovery is on and updates are enabled. Discovery
    /// is passed as true, matching the condition just checked.
    /// </summary>
    protected override async Task UpdateTimerElapsedAsync() {
      if (IsFeatureInitialized(DeviceFeature.Probes) && _ProbeDiscovery && ProbeListUpdateEnabled) {
        var probeList = await ProbeFactory.ReadProbeConfigsFromDeviceAsync(_protEE31, _deviceConfig, true, _modbusSubModuleNr, true);
        await UpdateProbeCacheAsync(probeList);
      }
    }

#endregion internal base methods

#region internal

    /// <summary>
    /// Returns a new flattened list of every cached data point, so callers get a snapshot that
    /// later cache replacements do not change.
    /// </summary>
    IReadOnlyCollection<IDataPointConfiguration> AvailableDataPoints {
      get {
        lock (_ProbeListCacheLock) {
          return _ProbeListCache.SelectMany(p => p.DataPointList).ToList();
        }
      }
    }

    /// <summary>
    /// Builds slot-0 persistent command parameters only to read their class, category and id, then
    /// waits synchronously on `GetMaxNrOfParams` through `.Result`. It returns 0 if a query fails.
    /// </summary>
    byte MaxNrOfDatapoints {
      get {
        var cmdParam = new GetDataPointConfigCmdParams(0, ConfigStorageType.Persistent);
        return GetMaxNrOfParams(cmdParam.Class, cmdParam.Category, cmdParam.Id).Result;
      }
    }

    /// <summary>
    /// Same pattern as `MaxNrOfDatapoints`, for display slots.
    /// </summary>
    byte MaxNrOfLines {
      get {
        var cmdParam = new GetDisplaySlotConfigCmdParams(0, ConfigStorageType.Persistent);
        return GetMaxNrOfParams(cmdParam.Class, cmdParam.Category, cmdParam.Id).Result;
      }
    }

    /// <summary>
    /// Same pattern as `MaxNrOfDatapoints`, for probe slots.
    /// </summary>
    byte MaxNrOfProbes {
      get {
        var cmdParam = new GetProbeConfigCmdParams(0, ConfigStorageType.Persistent);
        return GetMaxNrOfParams(cmdParam.Class, cmdParam.Category, cmdParam.Id).Result;
      }
    }

    /// <summary>
    /// Packs class and category into 32 bits, then the id into a 64-bit key. For example, class
    /// 0x12, category 0x3 and id 5 give 0x00120003 and 0x0012000300000005. It returns the highest
    /// parameter number that lists the id, plus 1.
    /// </summary>
    private async Task<byte> GetMaxNrOfParams(ushort paramClass, ushort paramCat, uint paramId) {
      uint sigClassCat = (uint)paramClass << 16 | paramCat;
      ulong sigClassCatId = (ulong)sigClassCat << 32 | paramId;
      if (_CachedMaxParamNumbers.TryGetValue(sigClassCatId, out var maxCount)) {
        return maxCount;
      }

      // A failed numbers query returns 0 and caches nothing for this pair, so the next call asks
      // again.
      if (!_CachedMaxNumbersOfClassAndCategory.TryGetValue(sigClassCat, out var listNrOfClassAndCat)) {
        var res = await _protEE31.GetSupportedParamsAsync(new GetSupportedParamsCmdParams(paramClass, paramCat));
        if (res.Code != EECmdResultCode.Success) {
          return 0;
        }
        var numbersOfClassAndCategory = new List<byte>();
        // Keeps only the last value of each ascending run. For example, 0,1,2,0,1 becomes [0],
        // then [1], then [2], then [2,0], then [2,1].
        foreach (var nr in res.NumbersOfClassAndCategory) {
          if (numbersOfClassAndCategory.Count == 0) {
            numbersOfClassAndCategory.Add(nr);
          }
          else if (nr < numbersOfClassAndCategory.Last()) {
            numbersOfClassAndCategory.Add(nr);
          }
          else {
            numbersOfClassAndCategory[numbersOfClassAndCategory.Count - 1] = nr;
          }
        }

        listNrOfClassAndCat = numbersOfClassAndCategory;
        _CachedMaxNumbersOfClassAndCategory.Add(sigClassCat, listNrOfClassAndCat);
      }

      // Queries the ids for each kept number and records nr + 1 per id, keeping the maximum. A
      // failure returns 0, though the number list stays cached.
      foreach (var nr in listNrOfClassAndCat) {
        var res = await _protEE31.GetSupportedParamsAsync(new GetSupportedParamsCmdParams(paramClass, paramCat, nr));
        if (res.Code != EECmdResultCode.Success) {
          return 0;
        }
        foreach (var id in res.IDsOfClassCategoryAndNumber) {
          ulong sigClassCatIdNr = (ulong)sigClassCat << 32 | id;
          if (_CachedMaxParamNumbers.TryGetValue(sigClassCatIdNr, out var existingCount)) {
            _CachedMaxParamNumbers[sigClassCatIdNr] = Math.Max(existingCount, (byte)(nr + 1));
          }
          else {
            _CachedMaxParamNumbers.Add(sigClassCatIdNr, (byte)(nr + 1));
          }
        }
      }

      // Throws `KeyNotFoundException` if no queried number listed the requested id.
      return _CachedMaxParamNumbers[sigClassCatId];
    }

    /// <summary>
    /// Replaces the cache only when the new list differs under the probe comparer, and reads
    /// measurand limits while the semaphore is still held. On a match it returns before any feature
    /// is invalidated or any event is raised.
    /// </summary>
    private async Task UpdateProbeCacheAsync(IReadOnlyCollection<IProbeConfiguration> probeList) {
      await _ProbeListCacheLock.WaitAsync();
      try {
        if (_ProbeListCache.SequenceEqual(probeList, ProbeConfigurationEqualityComparer.Instance)) {
          return;
        }

        _ProbeListCache = probeList;

        await ProbeFactory.ReadProbeDataPointsMeasurandLimitsAsync(probeList, _protEE31, _deviceConfig, _modbusSubModuleNr);
      }
      finally {
        _ProbeListCacheLock.Release();
      }

      bool measurementValuesChanged = false;
      // Invalidates the calibration, factory-settings and live-value features, because they depend
      // on the data-point set.
      lock (_MeasurementValuesLock) {
        InvalidateFeature(DeviceFeature.CustomerCalibration);
        InvalidateFeature(DeviceFeature.FactorySettings);

        InvalidateFeature(DeviceFeature.LiveValues);

        var newMeasurementValues = new List<MeasurementValue>();
        foreach (var dp in probeList.SelectMany(p => p.DataPointList)) {
          // Reuses an existing measurement value whose data point compares equal, so its live
          // value survives. `SingleOrDefault` throws if two existing entries match.
          var existingMeasVal = _MeasurementValues.SingleOrDefault(x => DataPointEqualityComparer.Instance.Equals(x.DataPoint, dp));
          newMeasurementValues.Add(existingMeasVal ?? new MeasurementValue(dp));
          measurementValuesChanged |= existingMeasVal == null;
        }

        _MeasurementValues = newMeasurementValues;
      }

      // Fires only when a new entry was created. For example, going from [A,B] to [A] raises only
      // the probe-list event.
      if (measurementValuesChanged) {
        FirePropertyChanged(nameof(MeasurementValues));
      }
      FireProbeListChangedChanged(probeList);
    }
  }
#endregion
}
