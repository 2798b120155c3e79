/*
 * Holds the Sigma 05 profile, a device that hosts scannable probes. Two bootloader codes both map
 * to the model text. Its feature set drops CustomerInterfaceSettings from the base and adds
 * display lines, calibration and others. It also maps configurable modes to byte indices, allows
 * only a one-line display, and sets the probe, datapoint and display line limits along with the
 * probe models offered for calibration.
 */
using System.Collections.Generic;
using System.Linq;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices.Configuration;

internal class Sigma05 : DeviceConfigurationBase, IDeviceConfigScannableProbes
{
  #region Overrides of DeviceConfigurationBase

  public override IDictionary<ushort, string> BootloaderHWCode =>
    new Dictionary<ushort, string>
    {
      {7377, ModelText},
      {7378, ModelText}
    };

  public override string ModelText => "Sigma 05";

  /// <summary>
  /// Where removes CustomerInterfaceSettings first, then Union adds six features and drops any
  /// duplicates. A new set is produced on every read.
  /// </summary>
  public override HashSet<DeviceFeature> DefaultFeatures =>
    base.DefaultFeatures.Where(x => x != DeviceFeature.CustomerInterfaceSettings)
      .Union(new[]
      {
        DeviceFeature.CustomerCalibration,
        DeviceFeature.FactorySettings,
        DeviceFeature.ImportExport,
        DeviceFeature.LiveValues,
        DeviceFeature.UserText,
        DeviceFeature.DisplayLines
      })
      .ToHashSet();

  /// <summary>
  /// Each configurable mode maps to a single byte index, for example MeanFilterCoefficient to 0x8C,
  /// and the map is rebuilt on every read.
  /// </summary>
  public override IReadOnlyDictionary<ConfigurableMode, byte> ModeConfIndex =>
    new Dictionary<ConfigurableMode, byte>
    {
      {ConfigurableMode.GlobalProbeRetries, 0x22},
      {ConfigurableMode.GlobalProbeTimeoutMs, 0x23},
      {ConfigurableMode.GetMaxRequestTimeout, 0x24},
      {ConfigurableMode.MeanFilterCoefficient, 0x8C},
      {ConfigurableMode.MinMaxResetIntervalSec, 0x20},
      {ConfigurableMode.SilenceModbus, 0x21},
    };

  public override bool CalibrationDoNotSendPreCondition => true;

  public override IReadOnlyCollection<int> ComBaudRates
  {
    get
    {
      return new List<int> {9600, 19200, 38400, 57600, 76800, 115200};
    }
  }

  public override bool DisplayEnableBackLightSwitch => false;

  public override IReadOnlyCollection<DisplayMode> DisplayModes =>
    new[] {DisplayMode.OneLine};

  public override bool EnableAnalogOutputModeSelection => true;

  /// <summary>
  /// During probe discovery the range is checked; otherwise it only warns. The same warning text is
  /// returned in both cases.
  /// </summary>
  public override void GetOutputMeasurementRangeCheck(
    bool probeDiscovery,
    out CheckOutputMeasurementRangeMode mode,
    out string warningText)
  {
    mode = probeDiscovery
      ? CheckOutputMeasurementRangeMode.Check
      : CheckOutputMeasurementRangeMode.Warn;
    warningText = AppResources.analogOut_Probe_RangeWarning;
  }

  #endregion

  #region Implementation of IDeviceConfigScannableProbes

  /// <summary>
  /// At most 3 probes, 5 datapoints and 3 display lines are allowed.
  /// </summary>
  public int MaxNrOfProbes => 3;

  public override Dictionary<MVCode, int[]> DisplayAvailablePrecisions { get; } = new()
  {
    {MVCode.Temperature, new[] {0, 1, 2, 3}}
  };

  public int MaxNrOfDatapoints => 5;

  public int MaxNrOfDisplayLines => 3;

  public override int MaxNumberOfLiveMeasurements => 5;

  /// <summary>
  /// Probe model names offered for calibration, matched as plain strings and including MOP301 and
  /// HTP501.
  /// </summary>
  public IReadOnlyCollection<string> SupportsCalibration =>
    new[] {"EE072RHT", "EE074", "EE671", "EE671D", "EE680", "EE872OM", "MOP301", "HTP501"};
  #endregion
}
