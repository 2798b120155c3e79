/*
 * Reads a device's user-adjustable settings into one object, turns that object into JSON with an
 * integrity hash, and writes the settings back to a device of the same model. Export walks
 * ExportFeatures and initializes each available feature on the device when needed. It then reads
 * the feature's settings into the matching property and adds one resource line to a text summary.
 * ToJson stamps Hash over the JSON as it looks with an empty hash, while FromJson cuts the hash
 * out of the text, recomputes it, checks every "$type" against an allowlist, deserializes and
 * compares the model text. Import walks the same feature order and writes each non-null property,
 * but lists probe, output and display settings as not imported while the device's sensor discovery
 * is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using QuaviTra.Crypto;
using QuaviTra.NetStd.Devices.Configuration;
using QuaviTra.NetStd.Devices.Exceptions;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Features.ProcessParameters;
using QuaviTra.NetStd.Devices.Features.VolFlowCrossSection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuaviTra.NetStd.Communication.Logging;

namespace QuaviTra.NetStd.Devices.Common
{
  /// <summary>
  /// Holds one snapshot of device settings. A property left null means the feature was not
  /// available or not read, and the import then skips it. The object is serialized by Newtonsoft
  /// with TypeNameHandling.All, so every object in the JSON carries a "$type" entry.
  /// </summary>
  internal class ExportImportSettingsContainer
  {
    #region properties
    /// <summary>
    /// Static logger shared by all instances; it is used for the per-feature "Importing" messages
    /// written during import.
    /// </summary>
    private static readonly ILogger Logger = LogManager.GetLogger("ExportImportSettingsContainer");

    /// <summary>
    /// List of all features, which are considerd while export and restore
    /// Caution: Order of features may be important: Example: Optical Status Indication need to be restored after Pressure Compensation as the pressure
    /// comp might also control status LED
    /// </summary>
    private static readonly DeviceFeature[] ExportFeatures = {
     DeviceFeature.UserText,
     DeviceFeature.Probes,
     DeviceFeature.AnalogOutputs,
     DeviceFeature.RelayOutputs,
     DeviceFeature.DisplayLines,
     DeviceFeature.HeatingModeSettings,
     DeviceFeature.WorkingPressure,
     DeviceFeature.WaterContentParams,
     DeviceFeature.CustomModbusMap,
     DeviceFeature.AutoZero,
     DeviceFeature.DifferentialPressureApplications,
     DeviceFeature.ResponseTime,
     DeviceFeature.MediumCorrection,
     DeviceFeature.GasLibrary,
     DeviceFeature.StandardReferenceValues,
     DeviceFeature.VolFlowCrossSection,
     DeviceFeature.Averaging,
     DeviceFeature.LowFlowCutOff,
     DeviceFeature.OpticalStatusIndication,
    };

    /// <summary>
    /// Hash for protection of settings
    /// </summary>
    [JsonProperty(TypeNameHandling = TypeNameHandling.None)]
    public byte[] Hash { get; set; } = Array.Empty<byte>();

    /// <summary>
    /// Settings of analog outputs
    /// </summary>
    public AnalogOutputConfiguration[] AnalogOutConfigs { get; set; }

    /// <summary>
    /// Settings of application
    /// </summary>
    public DifferentialPressureApplications ApplicationSettings { get; set; }

    /// <summary>
    /// Settings of autozero
    /// </summary>
    public AutoZero AutoZero { get; set; }

    /// <summary>
    /// Settings of custom modbus map
    /// </summary>
    public CustomModbusMap CustomModbusMap { get; set; }

    /// <summary>
    /// Settings of display
    /// </summary>
    public DisplaySettings DisplaySettings { get; set; }

    /// <summary>
    /// List of display lines
    /// </summary>
    public DisplayWindowLine[] DisplayLines { get; set; }

    /// <summary>
    /// List of heating mode settings: Mode A / Mode B Settings
    /// </summary>
    public HeatingMode[] HeatingModes { get; set; }

    /// <summary>
    /// Model of device which export settings
    /// </summary>
    public string ModelText { get; set; }

    /// <summary>
    /// List of device types (process parameters) - 0: working press
    /// </summary>
    public WorkingPressure[] ProcessParameters { get; set; }

    /// <summary>
    /// Water content parameters: Ice, water
    /// </summary>
    public WaterContentParamsAB WaterContentParams { get; set; }

    /// <summary>
    /// Sensor types used for p, T probe
    /// </summary>
    public ProbeSettings ProbeSettings { get; set; }

    /// <summary>
    /// List of active probes: Id, isActive, description, serial no, value
    /// </summary>
    public ProbeConfiguration[] Probes { get; set; }

    /// <summary>
    /// List of relay configurations
    /// </summary>
    public RelayOutputConfiguration[] RelayOutConfigs { get; set; }

    /// <summary>
    /// Configuration of response time
    /// </summary>
    public ResponseTimeFeature ResponseTime { get; set; }

    /// <summary>
    /// Configuration of medium correction
    /// </summary>
    public MediumCorrection MediumCorrection { get; set; }

    /// <summary>
    /// Configuration of gas library
    /// </summary>
    public GasLibrary GasLibrary { get; set; }

    /// <summary>
    /// Settings of standard reference values: Temperature and Pressure
    /// </summary>
    public StandardRefTempAndPressureValue StandardRefValues { get; set; }

    /// <summary>
    /// Settings of volume flow cross section
    /// </summary>
    public VolFlowCrossSection VolFlowCrossSection { get; set; }

    /// <summary>
    /// Settings of measurement averaging
    /// </summary>
    public Averaging Averaging { get; set; }

    /// <summary>
    /// Settings of low flow cut off
    /// </summary>
    public LowFlowCutOff LowFlowCutOff { get; set; }

    /// <summary>
    /// Settings for autonomous status led (blinking instead of continuous lightning)
    /// </summary>
    public OpticalStatusIndication OpticalStatusIndication { get; set; }

    /// <summary>
    /// User text of device
    /// </summary>
    public string UserText { get; set; }
    #endregion

    #region public methods

    /// <summary>
    /// Get all configs from device
    /// </summary>
    /// <param name="device">device from which settings are gathered</param>
    /// <returns>summary of exported settings</returns>
    public async Task<string> GetFeatureDatasFromDeviceAsync(IEEDevice device)
    {
      // Collects one localized line per exported feature and becomes the return value.
      var summary = new StringBuilder();
      // FromJson rejects an empty model text and compares the stored ModelText with the target
      // device's, so an export with no model text is refused here.
      if (string.IsNullOrEmpty(device.ModelText))
      {
        throw new ArgumentException("Unable to store settings of unknown device", nameof(device));
      }

      ModelText = device.ModelText;
      // Basic is not in ExportFeatures, so it is initialized separately before the loop reads any
      // feature.
      if (!device.IsFeatureInitialized(DeviceFeature.Basic))
      {
        // main device type is needed for Probe 
        await device.InitFeaturesAsync(DeviceFeature.Basic);
      }

      // Reads features in ExportFeatures order, so the summary lines appear in that order. The
      // import loop uses the same array.
      foreach (var feat in ExportFeatures)
      {
        // A feature the device lacks is skipped entirely, so its property stays null and the
        // import skips it too.
        if (!device.IsFeatureAvailable(feat))
        {
          continue;
        }

        // Each feature is initialized at most once, and only right before its getter is used.
        if (!device.IsFeatureInitialized(feat))
        {
          await device.InitFeaturesAsync(feat);
        }

        // Each handled case reads the device value, converts it to the concrete settings type
        // stored here and appends one summary line. Both `continue` and `break` move on to the
        // next feature, since nothing follows the switch.
        switch (feat)
        {
          case DeviceFeature.UserText:
            UserText = await device.GetUserTextAsync();
            // Summary lines are AppResources strings, one per feature, appended with a line break.
            summary.AppendLine(AppResources.configStrings_UserText);
            break;
          case DeviceFeature.Probes:
            (var probeSettings, var probes) = await device.GetProbesAsync();
            // The probe list is copied element-wise into a ProbeConfiguration array. Cast throws
            // InvalidCastException if any element is of another type.
            Probes = probes.Cast<ProbeConfiguration>().ToArray();
            // `as` yields null when the returned settings are not a ProbeSettings, and then no
            // settings line is added to the summary.
            ProbeSettings = probeSettings as ProbeSettings;
            if (ProbeSettings != null)
            {
              summary.AppendLine(AppResources.configStrings_ProbeSettings);
            }
            if (Probes != null)
            {
              summary.AppendLine(AppResources.configStrings_Probes);
            }
            break;
          // Analog output information is not stored in the container.
          case DeviceFeature.AnalogOutputInformation:
            break;
          case DeviceFeature.AnalogOutputs:
            var analogOutConfigs = await device.GetAnalogOutputsAsync();
            // Output configurations are copied element-wise like the probes, and the summary line
            // is added unconditionally.
            AnalogOutConfigs = analogOutConfigs.Cast<AnalogOutputConfiguration>().ToArray();
            summary.AppendLine(AppResources.configStrings_AnalogOut);
            break;
          case DeviceFeature.RelayOutputs:
            var relayOutConfigs = await device.GetRelayOutputsAsync();
            RelayOutConfigs = relayOutConfigs.Cast<RelayOutputConfiguration>().ToArray();
            summary.AppendLine(AppResources.configStrings_RelayOut);
            break;
          case DeviceFeature.DisplayLines:
            (var displaySettings, var displayLines) = await device.GetDisplaySettingsAsync();
            // Display lines and display settings come from one call and get separate summary
            // lines, following the same pattern as the probes.
            DisplayLines = displayLines.Cast<DisplayWindowLine>().ToArray();
            DisplaySettings = displaySettings as DisplaySettings;
            if (DisplaySettings != null)
            {
              summary.AppendLine(AppResources.configStrings_DisplaySettings);
            }
            if (DisplayLines != null)
            {
              summary.AppendLine(AppResources.configStrings_DisplayLines);
            }
            break;
          case DeviceFeature.HeatingModeSettings:
            var heating = await device.GetHeatingModesAsync();

            // The null-conditional leaves HeatingModes null when the device returns no list, but
            // the summary line is still added.
            HeatingModes = heating?.Cast<HeatingMode>().ToArray();
            summary.AppendLine(AppResources.configStrings_HeatingModes);
            break;
          // Features handled with `continue` are not stored in the container and add no summary
          // line.
          case DeviceFeature.FirmwareUpdate:
            continue;
          case DeviceFeature.CustomerCalibration:
            continue;
          case DeviceFeature.CustomerCalibrationOffsetOnly:
            continue;
          case DeviceFeature.FactorySettings:
            continue;
          case DeviceFeature.CustomerInterfaceSettings:
            continue;
          case DeviceFeature.PressureCompensation:
            continue;
          case DeviceFeature.WaterContentParams:
            var waterContent = await device.GetWaterContentParamsAsync();
            // `as` leaves the property null for any other runtime type, so the import skips this
            // feature even though the export summary lists it.
            WaterContentParams = waterContent as WaterContentParamsAB;
            summary.AppendLine(AppResources.configStrings_WaterContentParams);
            break;
          case DeviceFeature.WorkingPressure:
            var pressure = await device.GetWorkingPressureAsync();
            // Working pressure is wrapped in a one-element array, and the import reads back only
            // the first element.
            ProcessParameters = new[] { pressure as WorkingPressure };
            summary.AppendLine(AppResources.configStrings_WorkingPressure);
            break;
          case DeviceFeature.CustomModbusMap:
            var modbusMap = await device.GetCustomModbusMapAsync();
            CustomModbusMap = modbusMap as CustomModbusMap;
            summary.AppendLine(AppResources.configStrings_CustomModbusMap);
            break;
          case DeviceFeature.AutoZero:
            var autoZero = await device.GetAutoZeroAsync();
            AutoZero = autoZero as AutoZero;
            summary.AppendLine(AppResources.configStrings_AutoZero);
            break;
          case DeviceFeature.DifferentialPressureApplications:
            var applSettings = await device.GetDifferentialPressureApplicationSettingsAsync();
            ApplicationSettings = applSettings as DifferentialPressureApplications;
            summary.AppendLine(AppResources.configStrings_ApplicationSettings);
            break;
          case DeviceFeature.EthernetSettings:
            continue;
          case DeviceFeature.LogDataDownload:
            continue;
          case DeviceFeature.ResponseTime:
            var responseTime = await device.GetResponseTimeAsync();
            ResponseTime = responseTime as ResponseTimeFeature;
            summary.AppendLine(AppResources.configStrings_ResponseTime);
            break;
          case DeviceFeature.MediumCorrection:
            var mediumCorr = await device.GetMediumCorrectionAsync();
            MediumCorrection = mediumCorr as MediumCorrection;
            summary.AppendLine(AppResources.configStrings_MediumCorrection);
            break;
          case DeviceFeature.GasLibrary:
            var gaslib = await device.GetGasLibraryAsync();
            GasLibrary = gaslib as GasLibrary;
            summary.AppendLine(AppResources.configStrings_GasLibrary);
            break;
          case DeviceFeature.StandardReferenceValues:
            var refValues = await device.GetStandardRefValuesAsync();
            StandardRefValues = refValues as StandardRefTempAndPressureValue;
            summary.AppendLine(AppResources.configStrings_StdRefValues);
            break;
          case DeviceFeature.VolFlowCrossSection:
            var crossSection = await device.GetCrossSectionAsync();
            VolFlowCrossSection = crossSection as VolFlowCrossSection;
            summary.AppendLine(AppResources.configStrings_VolFlowCrossSection);
            break;
          case DeviceFeature.StatusInformation:
            continue;
          case DeviceFeature.Averaging:
            var averaging = await device.GetMeasurementAveragingAsync();
            Averaging = averaging as Averaging;
            summary.AppendLine(AppResources.configStrings_Averaging);
            break;
          case DeviceFeature.LowFlowCutOff:
            var lowFlow = await device.GetLowFlowCutOffAsync();
            LowFlowCutOff = lowFlow as LowFlowCutOff;
            summary.AppendLine(AppResources.configStrings_LowFlowCutOff);
            break;
          case DeviceFeature.OpticalStatusIndication:
            var optical = await device.GetOpticalStatusIndicationAsync();
            OpticalStatusIndication = optical as OpticalStatusIndication;
            summary.AppendLine(AppResources.configStrings_OpticalStatusIndication);
            break;
          case DeviceFeature.EventLog:
            continue;
          case DeviceFeature.Histogram:
            continue;
          case DeviceFeature.MultiPointCalibration:
            continue;
          case DeviceFeature.OutputSimulation:
            continue;
          case DeviceFeature.ARC:
            continue;
          case DeviceFeature.CondensationGuard:
            continue;
          default:
            continue;
        }
      }

      // When no available feature was exported, the returned text is the "none" resource instead
      // of an empty string.
      if (summary.Length == 0)
        summary.Append(AppResources.exportConfig_None);

      return summary.ToString();
    }

    /// <summary>
    /// Setting all configuration to device from given object
    /// </summary>
    /// <param name="device">device to which settings are written</param>
    /// <returns>summary of imported settings</returns>
    public async Task<string> SetFeatureDatasToDeviceAsync(IEEDevice device)
    {
      // Summary of the features that were written, returned to the caller.
      var summary = new StringBuilder();

      // SensorDiscoveryOn is nullable, and GetValueOrDefault turns null into false. For example,
      // null becomes false, so discoveryOff is true and probe and output settings are written.
      var discoveryOff = !device.SensorDiscoveryOn.GetValueOrDefault();
      // Collects the settings that are present in the file but not written because discovery is
      // on. They are appended under their own heading at the end.
      var summaryNotImportedDueToDiscovery = new StringBuilder();

      // Writes in the same ExportFeatures order as the export, so the ordering rule on that array
      // applies to the writes made here.
      foreach (var feat in ExportFeatures)
      {
        // Features the target device lacks are skipped even when the file contains them, and they
        // get no summary line.
        if (!device.IsFeatureAvailable(feat))
        {
          continue;
        }

        // Unlike the export, no feature is initialized here. Each case skips when its stored
        // property is null.
        switch (feat)
        {
          case DeviceFeature.UserText:
            if (UserText == null)
            {
              continue;
            }

            Logger.LogInformation("Importing {name}", nameof(UserText));
            await device.SetUserTextAsync(UserText);

            summary.AppendLine(AppResources.configStrings_UserText);

            break;
          case DeviceFeature.Probes:
            // Either part alone is enough to proceed. SetProbesAsync receives both, so one of them
            // may be null.
            if (Probes == null && ProbeSettings == null)
            {
              continue;
            }

            // With discovery on, nothing is written, but the summary lines below still go to the
            // not-imported list.
            if (discoveryOff)
            {
              Logger.LogInformation("Importing {name}", nameof(Probes));
              await device.SetProbesAsync(ProbeSettings, Probes);
            }

            // UpdateSummary sends each line to the imported or the not-imported summary, depending
            // on discoveryOff.
            if (ProbeSettings != null)
            {
              UpdateSummary(AppResources.configStrings_ProbeSettings, discoveryOff, summary, summaryNotImportedDueToDiscovery);
            }
            if (Probes != null)
            {
              UpdateSummary(AppResources.configStrings_Probes, discoveryOff, summary, summaryNotImportedDueToDiscovery);
            }

            break;
          case DeviceFeature.AnalogOutputInformation:
            continue;
          case DeviceFeature.AnalogOutputs:
            if (AnalogOutConfigs == null)
            {
              continue;
            }

            // Analog outputs follow the same discovery rule as probes.
            if (discoveryOff)
            {
              Logger.LogInformation("Importing {name}", nameof(DeviceFeature.AnalogOutputs));
              await device.SetAnalogOutputsAsync(AnalogOutConfigs);
            }

            UpdateSummary(AppResources.configStrings_AnalogOut, discoveryOff, summary, summaryNotImportedDueToDiscovery);

            break;
          case DeviceFeature.RelayOutputs:
            if (RelayOutConfigs == null)
            {
              continue;
            }

            // Relay outputs follow the same discovery rule as probes.
            if (discoveryOff)
            {
              Logger.LogInformation("Importing {name}", nameof(DeviceFeature.RelayOutputs));
              await device.SetRelayOutputsAsync(RelayOutConfigs);
            }

            UpdateSummary(AppResources.configStrings_RelayOut, discoveryOff, summary, summaryNotImportedDueToDiscovery);

            break;
          case DeviceFeature.DisplayLines:
            // Display settings and lines are handled together like probes, and they are written
            // only when discovery is off.
            if (DisplayLines == null && DisplaySettings == null)
            {
              continue;
            }

            if (discoveryOff)
            {
              Logger.LogInformation("Importing {name}", nameof(DisplayLines));
              await device.GetDisplaySettingsAsync();
              await device.SetDisplaySettingsAsync(DisplaySettings, DisplayLines);
            }

            if (DisplaySettings != null)
            {
              UpdateSummary(AppResources.configStrings_DisplaySettings, discoveryOff, summary, summaryNotImportedDueToDiscovery);
            }
            if (DisplayLines != null)
            {
              UpdateSummary(AppResources.configStrings_DisplayLines, discoveryOff, summary, summaryNotImportedDueToDiscovery);
            }

            break;
          case DeviceFeature.HeatingModeSettings:
            // Heating modes and all features after this point are written whenever they are
            // present, regardless of sensor discovery.
            if (HeatingModes == null)
            {
              continue;
            }

            Logger.LogInformation("Importing {name}", nameof(DeviceFeature.HeatingModeSettings));
            await device.SetHeatingModesAsync(HeatingModes);

            summary.AppendLine(AppResources.configStrings_HeatingModes);

            break;
          case DeviceFeature.FirmwareUpdate:
            continue;
          case DeviceFeature.CustomerCalibration:
            continue;
          case DeviceFeature.CustomerCalibrationOffsetOnly:
            continue;
          case DeviceFeature.FactorySettings:
            continue;
          case DeviceFeature.CustomerInterfaceSettings:
            continue;
          case DeviceFeature.PressureCompensation:
            continue;
          case DeviceFeature.WaterContentParams:
            if (WaterContentParams == null)
            {
              continue;
            }

            Logger.LogInformation("Importing {name}", nameof(WaterContentParams));
            await device.SetWaterContentParamsAsync(WaterContentParams);

            summary.AppendLine(AppResources.configStrings_WaterContentParams);

            break;
          case DeviceFeature.WorkingPressure:
            if (ProcessParameters == null)
            {
              continue;
            }

            Logger.LogInformation("Importing {name}", nameof(WorkingPressure));
            // Only the first process parameter is written, matching the one-element array built by
            // the export. An empty array makes First throw InvalidOperationException.
            await device.SetWorkingPressureAsync(ProcessParameters.First());

            summary.AppendLine(AppResources.configStrings_WorkingPressure);

            break;
          case DeviceFeature.CustomModbusMap:
            if (CustomModbusMap == null)
            {
              continue;
            }

            Logger.LogInformation("Importing {name}", nameof(CustomModbusMap));
            await device.SetCustomModbusMapAsync(CustomModbusMap);

            summary.AppendLine(AppResources.configStrings_CustomModbusMap);

            break;
          case DeviceFeature.AutoZero:
            if (AutoZero == null)
            {
              continue;
            }

            Logger.LogInformation("Importing {name}", nameof(AutoZero));
            await device.SetAutoZeroAsync(AutoZero);

            summary.AppendLine(AppResources.configStrings_AutoZero);

            break;
          case DeviceFeature.DifferentialPressureApplications:
            if (ApplicationSettings == null)
            {
              continue;
            }

            Logger.LogInformation("Importing {name}", nameof(DifferentialPressureApplications));
            await device.SetDifferentialPressureApplicationSettingsAsync(ApplicationSettings);

            summary.AppendLine(AppResources.configStrings_ApplicationSettings);

            break;
          case DeviceFeature.EthernetSettings:
            continue;
          case DeviceFeature.LogDataDownload:
            continue;
          case DeviceFeature.ResponseTime:
            if (ResponseTime == null)
            {
              continue;
            }

            Logger.LogInformation("Importing {name}", nameof(ResponseTime));
            await device.SetResponseTimeAsync(ResponseTime);

            summary.AppendLine(AppResources.configStrings_ResponseTime);
            break;
          case DeviceFeature.MediumCorrection:
            if (MediumCorrection == null)
            {
              continue;
            }

            Logger.LogInformation("Importing {name}", nameof(MediumCorrection));
            await device.SetMediumCorrectionAsync(MediumCorrection);

            summary.AppendLine(AppResources.configStrings_MediumCorrection);
            break;
          case DeviceFeature.GasLibrary:
            if (GasLibrary == null)
            {
              continue;
            }

            Logger.LogInformation("Importing {name}", nameof(GasLibrary));
            await device.SetGasLibraryAsync(GasLibrary);

            summary.AppendLine(AppResources.configStrings_GasLibrary);

            break;
          case DeviceFeature.StandardReferenceValues:
            if (StandardRefValues == null)
            {
              continue;
            }

            Logger.LogInformation("Importing {name}", nameof(DeviceFeature.StandardReferenceValues));
            await device.SetStandardRefValuesAsync(StandardRefValues);

            summary.AppendLine(AppResources.configStrings_StdRefValues);

            break;
          case DeviceFeature.VolFlowCrossSection:
            if (VolFlowCrossSection == null)
            {
              continue;
            }

            Logger.LogInformation("Importing {name}", nameof(VolFlowCrossSection));
            await device.SetCrossSectionAsync(VolFlowCrossSection);

            summary.AppendLine(AppResources.configStrings_VolFlowCrossSection);

            break;
          case DeviceFeature.StatusInformation:
            continue;
          case DeviceFeature.Averaging:
            if (Averaging == null)
            {
              continue;
            }

            Logger.LogInformation("Importing {name}", nameof(Averaging));
            await device.SetMeasurementAveragingAsync(Averaging);

            summary.AppendLine(AppResources.configStrings_Averaging);
            break;
          case DeviceFeature.LowFlowCutOff:
            if (LowFlowCutOff == null)
            {
              continue;
            }

            Logger.LogInformation("Importing {name}", nameof(LowFlowCutOff));
            await device.SetLowFlowCutOffAsync(LowFlowCutOff);

            summary.AppendLine(AppResources.configStrings_LowFlowCutOff);
            break;
          case DeviceFeature.OpticalStatusIndication:
            // Uses the same null check as the other features, written as a guarded block instead
            // of an early continue.
            if (OpticalStatusIndication != null)
            {
              Logger.LogInformation("Importing {name}", nameof(OpticalStatusIndication));
              await device.SetOpticalStatusIndicationAsync(OpticalStatusIndication);
              summary.AppendLine(AppResources.configStrings_OpticalStatusIndication);
            }
            break;
          case DeviceFeature.EventLog:
            continue;
          case DeviceFeature.Histogram:
            continue;
          case DeviceFeature.MultiPointCalibration:
            continue;
          case DeviceFeature.OutputSimulation:
            continue;
          case DeviceFeature.ARC:
            continue;
          case DeviceFeature.CondensationGuard:
            continue;
          default:
            continue;
        }
      }

      // The not-imported lines follow a blank line and a heading, so they come after all imported
      // lines.
      if (summaryNotImportedDueToDiscovery.Length > 0)
      {
        summary.AppendLine();
        summary.AppendLine(AppResources.configStrings_NotImportedDueToProbeScan);
        summary.Append(summaryNotImportedDueToDiscovery);
      }
      // An import that wrote nothing returns the "none" resource.
      if (summary.Length == 0)
        summary.Append(AppResources.importConfig_None);

      return summary.ToString();
    }

    /// <summary>
    /// Create new hash and serialize to json
    /// </summary>
    /// <returns>json string</returns>
    public string ToJson()
    {
      // The hash must be computed before serializing. GenerateHash empties Hash and hashes that
      // JSON, and the result is stored so the output contains it.
      Hash = GenerateHash();
      // TypeNameHandling.All writes "$type" for each object, which Deserialize later checks
      // through EnsureSettingsTypes. Newtonsoft writes the Hash byte array as a base64 string.
      return JsonConvert.SerializeObject(this, new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.All });
    }

    /// <summary>
    /// Create new instance from json. Updates loaded settings to passed device config
    /// </summary>
    /// <param name="json">json string with serialized content</param>
    /// <param name="modelText">model string of expected device</param>
    /// <param name="config">Device configuration to be updated with loaded settings.</param>
    public static ExportImportSettingsContainer FromJson(string json, string modelText, IDeviceConfiguration config)
    {
      // The target model must be known, because the stored ModelText is compared with it after
      // loading.
      if (string.IsNullOrEmpty(modelText))
      {
        throw new ArgumentException("Unable to restore settings of unknown device", nameof(modelText));
      }

      string hash, calcHash;
      ExportImportSettingsContainer retVal;
      try
      {
        // Finds the hash by plain text search. The first "Hash" is taken as the property name,
        // followed by `":"` and a quoted value that ends before the next comma. For
        // `"Hash":"abcd",` with "Hash" at index 10 and the comma at 22, the value starts at 10 + 4
        // + 3 = 17 and its length is 22 - 10 - 8 = 4, which leaves out the closing quote.
        var hashStart = json.IndexOf("Hash");
        var hashEnd = json.IndexOf(',', hashStart);
        hash = json.Substring(hashStart + "Hash".Length + 3, hashEnd - hashStart - "Hash".Length - 4);
      }
      catch (ArgumentOutOfRangeException)
      {
        // A missing "Hash" makes IndexOf return -1, and searching for the comma from -1 throws
        // ArgumentOutOfRangeException. A negative Substring length throws the same exception. Both
        // become the no-hash import error.
        throw new ImportSettingsException(AppResources.exception_NoHash);
      }
      // json without hash
      calcHash = Convert.ToBase64String(GenerateHash(json.Replace(hash, string.Empty)));

      // Removing the hash text leaves `"Hash":""`, which is how the emptied Hash array was
      // serialized when ToJson hashed the object. An unchanged file therefore reproduces the
      // stored value.
      if (hash != calcHash)
        throw new ImportSettingsException(AppResources.exception_InvalidHash);

      // Deserialization runs only after the hash has matched.
      retVal = Deserialize(json, config);
      // The model comparison uses C# string inequality, which is exact and case-sensitive.
      if (retVal.ModelText != modelText)
        throw new ImportSettingsException(string.Format(AppResources.exception_DeviceMismatch, retVal.ModelText, modelText));

      return retVal;
    }
    #endregion

    #region private methods

    /// <summary>
    /// Adds a line to the imported summary when discovery is off, otherwise to the not-imported
    /// list.
    /// </summary>
    private static void UpdateSummary(string resourceString,
                                      bool discoveryOff,
                                      StringBuilder summary,
                                      StringBuilder summaryNotImportedDueToDiscovery)
    {
      if (discoveryOff)
      {
        summary.AppendLine(resourceString);
        return;
      }

      summaryNotImportedDueToDiscovery.AppendLine(resourceString);
    }

    /// <summary>
    /// Deserialize from json
    /// </summary>
    /// <param name="json">json with serialized instance</param>
    /// <param name="config">Device configuration to be updated with loaded probe settings.</param>
    private static ExportImportSettingsContainer Deserialize(string json, IDeviceConfiguration config)
    {
      // Every "$type" in the document is checked before Newtonsoft creates any object, because the
      // call below honours those names under TypeNameHandling.All.
      EnsureSettingsTypes(json);
      var retVal = JsonConvert.DeserializeObject<ExportImportSettingsContainer>(json, new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.All });

      // Loaded probe settings are applied to the device configuration only when it supports
      // scannable probes. Other configurations are left unchanged.
      if (retVal.ProbeSettings != null && config is IDeviceConfigScannableProbes scanConfig)
      {
        retVal.ProbeSettings.UpdateConfig(scanConfig);
      }

      return retVal;
    }

    /// <summary>
    /// Generate hash of object. Hash generated without hash property
    /// </summary>
    /// <returns>byte array with hash</returns>
    private byte[] GenerateHash()
    {
      // Hash is cleared first so the serialized JSON holds an empty Hash, matching what FromJson
      // rebuilds by removing the hash text. Hash stays empty until the caller assigns the result.
      Hash = Array.Empty<byte>();
      return GenerateHash(JsonConvert.SerializeObject(this, new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.All }));
    }



    private static void EnsureSettingsTypes(string json)
    {
      // JSON whose root is not a container, such as a bare number or string, has no properties to
      // check, so the method returns without checking.
      if (!(JToken.Parse(json) is JContainer root))
      {
        return;
      }

      // DescendantsAndSelf reaches "$type" properties at every nesting depth, including inside
      // arrays.
      foreach (var typeProperty in root.DescendantsAndSelf().OfType<JProperty>().Where(p => p.Name == "$type"))
      {
        // A "$type" whose value is not a string gets a null name, which fails the check below.
        var typeName = typeProperty.Value.Type == JTokenType.String ? (string)typeProperty.Value : null;
        // With throwOnError set to false, Type.GetType returns null for a name it cannot resolve,
        // and IsSettingsType rejects null.
        var type = typeName == null ? null : Type.GetType(typeName, false);
        if (!IsSettingsType(type))
        {
          // A single type that is not permitted stops the whole load with a
          // JsonSerializationException.
          throw new JsonSerializationException($"Type '{typeName}' is not permitted in settings file.");
        }
      }
    }

    private static bool IsSettingsType(Type type)
    {
      // A null type, meaning an unresolved name, is never permitted.
      if (type == null)
        return false;
      // Arrays are judged by their element type, so ProbeConfiguration[] passes exactly when
      // ProbeConfiguration passes.
      if (type.IsArray)
        return IsSettingsType(type.GetElementType());
      if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal))
        return true;
      // A generic type passes only if its definition is Nullable<>, comes from a
      // System.Collections namespace or comes from a QuaviTra namespace, and every type argument
      // passes in turn. For example, List<int> passes, and Dictionary<string, T> passes only if T
      // passes.
      if (type.IsGenericType)
      {
        var definition = type.GetGenericTypeDefinition();
        var isCollection = definition == typeof(Nullable<>) || (definition.Namespace?.StartsWith("System.Collections", StringComparison.Ordinal) ?? false)
          || (definition.Namespace?.StartsWith("QuaviTra.", StringComparison.Ordinal) ?? false);
        return isCollection && type.GetGenericArguments().All(IsSettingsType);
      }
      // Any other type passes only when its full name lies in a QuaviTra namespace.
      return type.FullName?.StartsWith("QuaviTra.", StringComparison.Ordinal) ?? false;
    }

    /// <summary>
    /// The input text is first transformed by Xor.EncryptOrDecrypt with a key string, then UTF-8
    /// encoded and hashed with MD5, which gives 16 bytes. FromJson compares the 24-character base64
    /// form of these bytes with the stored value.
    /// </summary>
    private static byte[] GenerateHash(string input)
    {
      var obj = Xor.EncryptOrDecrypt(input, "<settings-hash-key>");
      return System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(obj));
    }
    #endregion
  }
}
