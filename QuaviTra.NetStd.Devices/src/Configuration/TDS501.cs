/*
 * Gives the TDS501 variant of EE355, whose output can be analog or digital.
 * SetOptionalDeviceVariantAsync reads the config of output 1 over EE31 and stores the result in
 * _isAnalog. GetCustomDeviceName and HideFeatureAsync use that value, so they only reflect the
 * variant once it has run. Calibration is limited to dew point measurands, analog limits are given
 * for current and voltage, and dew point self adjustment is configured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Features.Outputs;
using QuaviTra.NetStd.Devices.Features.ProcessParameters;

namespace QuaviTra.NetStd.Devices.Configuration;

internal class TDS501 : EE355
{
  /// <summary>
  /// This stays null until SetOptionalDeviceVariantAsync runs; after that it is true for analog
  /// output and false for digital.
  /// </summary>
  private bool? _isAnalog;

  #region Overrides of EE355

  public override IAnalogOutputFallback AnalogOutputFallback => null;

  public override IEECmdConverters CmdConverters => null;

  public override IReadOnlyCollection<int> ComBaudRates
  {
    get
    {
      return new List<int> {9600, 19200, 38400, 57600, 76800, 115200};
    }
  }

  public override MediumCorrection MediumCorrection => null;

  public override string ModelText => "TDS501";

  public override string GetCustomDeviceName(
    IEnumerable<MVCode> supportedMeasurands)
  {
    // If the variant is unknown the name is just "TDS501"; otherwise "TDS501 " is followed by the
    // analog or digital resource text.
    return _isAnalog == null
      ? ModelText
      : "TDS501 " + (_isAnalog.GetValueOrDefault()
        ? AppResources.deviceName_Analog
        : AppResources.deviceName_Digital);
  }

  /// <summary>
  /// Limits the set of measurement values supported for
  /// calibration to dew point measurands.
  /// </summary>
  /// <param name="calibrationFeature">The feature used for calibration (unused)</param>
  /// <param name="unlimited">The list of possible measurement values supported (unfiltered)</param>
  /// <returns>The list of measurement values supported for calibration.</returns>
  public override IReadOnlyCollection<IMeasurementValue> LimitMeasurementValuesForCalibration(
    DeviceFeature calibrationFeature,
    IReadOnlyCollection<IMeasurementValue> unlimited)
  {
    List<IMeasurementValue> result = new();
    // Entries with a null DataPoint are dropped before the class is checked, and the result is a
    // new list wrapped read-only.
    result.AddRange(unlimited.Where(mv =>
      mv.DataPoint != null &&
      MVEnumerator.GetClass(mv.DataPoint.Measurand) == MVClass.DewPoint));
    return result.AsReadOnly();
  }

  public override IReadOnlyCollection<byte> RequestOutputIds(
    IEnumerable<MVCode> supportedMeasurands)
  {
    // Always asks for output id 1 and ignores the measurands.
    return new[] {(byte) 1};
  }

  public override async Task SetOptionalDeviceVariantAsync(IEE31Protocol ee31)
  {
    // RequestOutputIds ignores its argument, so an empty array is passed and First() yields 1.
    GetOutputConfigCmdResult getOutputConfigResult =
      await ee31.GetOutputConfigAsync(new GetOutputConfigCmdParams(RequestOutputIds(Array.Empty<MVCode>()).First()));

    // True only when AnalogOut exists and its mode is Current or Voltage. A null AnalogOut or any
    // other mode gives false, which means digital.
    _isAnalog =
      getOutputConfigResult.AnalogOut is {OutputMode: OutputMode.Current or OutputMode.Voltage};
  }

  #endregion

  #region Overrides of DeviceConfigurationBase

  /// <summary>
  /// Current is limited to 4–20 and voltage to 0–10.
  /// </summary>
  public override IReadOnlyDictionary<AnalogOutputMode, Limit<float>> AnalogOutLimit { get; } =
    new Dictionary<AnalogOutputMode, Limit<float>>
    {
      {AnalogOutputMode.Current, new Limit<float>(4, 20)},
      {AnalogOutputMode.Voltage, new Limit<float>(0, 10)}
    };

  public override AutoAdjustmentBehavior AutoAdjustmentBehavior { get; } = new()
  {
    HelpTextResource = "AutoAdjustmentBehavior_TDS501_HelpText",
    LabelTitleResource = "AutoAdjustmentBehavior_TDS501_Title",
    LabelFalseResource = "AutoAdjustmentBehavior_TDS501_SwitchFalse_Label",
    LabelTrueResource = "AutoAdjustmentBehavior_TDS501_SwitchTrue_Label"
  };

  #endregion

  public override async Task HideFeatureAsync(
    HashSet<DeviceFeature> availableFeatures,
    IEE31Protocol ee31,
    IEnumerable<MVCode> supportedMeasurands)
  {
    // The base hides its features first, and the variant-specific removals below then act on what
    // remains.
    await base.HideFeatureAsync(availableFeatures, ee31,
      supportedMeasurands);

    // Hide AnalogOutputs feature if the device has digital output
    if (_isAnalog ?? false)
    {
      // On an analog device only CustomerInterfaceSettings is removed.
      availableFeatures.Remove(DeviceFeature.CustomerInterfaceSettings);
    }
    else if (_isAnalog != null)
    {
      // On a digital device both analog output features and auto adjustment are removed. If the
      // variant is still unknown, nothing beyond the base is removed.
      availableFeatures.Remove(DeviceFeature.AnalogOutputs);
      availableFeatures.Remove(DeviceFeature.AnalogOutputInformation);

      availableFeatures.Remove(DeviceFeature.AutoAdjustmentBehavior);
    }
  }

  /// <summary>
  /// A single silent update instance is created once per configuration.
  /// </summary>
  public override IReadOnlyCollection<IConfigurationUpdateSilent> ConfigurationUpdatesSilent { get; } = new[] {new TDS501FixMediumCorrectionFactor()};

  /// <summary>
  /// Dew point self adjustment writes through CalibrationTDewPoint and targets DewPointTemperature.
  /// It reads back the directly measured dew point and uses a global reset with Cmd63 reset
  /// support.
  /// </summary>
  public override SelfAdjustments SelfAdjustments { get; } = new()
  {
    Adjustments = new Dictionary<MVClass, ISelfAdjustment>
    {
      [MVClass.DewPoint] = new SelfAdjustmentTDS
      {
        CmdWrite = CmdReadWrite.CalibrationTDewPoint,
        MVCode = MVCode.DewPointTemperature,
        MVCodeRead = MVCode.DewPointTemperatureDirectMeasured,
        SupportsCmd63Reset = true,
        UseGlobalReset = true,
        FailureMessageResource = "Calibration_Failure_DewPoint"
      }
    }
  };
}
