using System.Linq;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features;

/// <summary>
/// The <i>low flow cut off</i> feature.
/// 
/// This feature has a large set of peculiarities compared to other features.
/// 
/// Peculiarities on <i>reading</i> data from a device:
/// <list type="bullet">
/// <item><description>If the "low flow cut off" function is <i>disabled</i> the feature returns mostly arbitrary data with
/// the measurands Pa and l/min, and 0.0 as <see cref="SwitchOff"/> and <see cref="Hysteresis"/> values
/// </description></item>
/// <item><description>If the feature is enabled different measurands might be returned:
/// <list type="bullet">
/// <item><description>EE300-xxC devices without the "Modbus map" feature return a limited set of measurands</description></item>
/// <item><description>EE300-xxC devices with "Modbus maps" return a set of measurands retrieved from the "Modbus maps"
/// feature, all of them "non-temperature dependent" measurands.
/// Note: in this case it's technically possible that the "low flow cut off" function was configured by custom register
/// settings (if that's true the feature probably may not even work at all)
/// </description></item>
/// </list>
/// </description></item>
/// </list>
/// 
/// Peculiarities on <i>writing</i> data to a device:
/// <list type="bullet">
/// <item><description>The low flow cut of feature has a state parameter <see cref="State"/>, which determines whether the
/// <see cref="SwitchOff"/> and <see cref="Hysteresis"/> values must be set to zero or not.
/// </description></item>
/// </list>
/// </summary>
internal class LowFlowCutOff : ILowFlowCutOff, IDeviceFeature
{
   #region local fields

   /// <summary>
   /// The value of switch-off threshold in its current measurement unit.
   /// </summary>
   private SelectableUnitValue _switchOff;

   /// <summary>
   /// The value of hysteresis threshold in its current measurement unit.
   /// </summary>
   private SelectableUnitValue _hysteresis;

   #endregion local fields

   #region IDeviceFeature implementation

   public DeviceFeature Type => DeviceFeature.LowFlowCutOff;

   #endregion IDeviceFeature implementation

   #region ILowFlowCutOff implementation

   public bool? State { get; set; }

   public ISelectableUnitValue SwitchOff
   {
      get => _switchOff;
      init => _switchOff = value as SelectableUnitValue;
   }

   public ISelectableUnitValue Hysteresis
   {
      get => _hysteresis;
      init => _hysteresis = value as SelectableUnitValue;
   }

   public async Task ReadFromDeviceAsync(
      IEE31Protocol ee31,
      OptionalReadFeatureData optionalFeatureData)
   {
      // The first available unit is the base unit the device is queried in; an empty
      // AvailableUnits throws here.
      var res = await ee31.GetSwitchOffValueAsync((int)SwitchOff.AvailableUnits.First(), 0);
      res.ThrowOnFailure();

      // Linking must happen before SetValue so the hysteresis follows the switch-off value's unit.
      _switchOff.LinkedValueUnit = Hysteresis;

      var measurand    = (MVCode)res.MeasurandIndex;
      _switchOff.SetValue(res.SwitchOffValue, measurand, optionalFeatureData.MVLimits);
      _hysteresis.SetValue(res.Hysteresis, measurand, optionalFeatureData.MVLimits);
      // The device may answer in a measurand not yet offered; it is appended so the returned unit
      // stays selectable.
      if (SwitchOff.AvailableUnits.Contains(measurand) == false)
      {
         _switchOff.AvailableUnits = [.. SwitchOff.AvailableUnits, measurand];
      }

      // State is only derived when the caller opted in by giving it a value; a null State stays
      // null.
      if (State.HasValue)
      {
         // A disabled cut-off reads back as 0.0 for both values, so both zero means off.
         State = !(SwitchOff.Value == 0.0 && Hysteresis.Value == 0.0);
      }
   }

      public async Task WriteToDeviceAsync(
      IEE31Protocol ee31,
      OptionalWriteFeatureData optionalFeatureData)
   {
      // Values are always written in the first available unit, whatever unit is currently
      // selected.
      var measurand = _switchOff.AvailableUnits.First();
      // A null State counts as enabled; only an explicit false writes zeros for switch-off and
      // hysteresis.
      var val       = State ?? true ? _switchOff.GetValue(measurand)  : 0.0f;
      var hyst      = State ?? true ? _hysteresis.GetValue(measurand) : 0.0f;

      var res = await ee31.SetSwitchOffValueAsync((int)measurand, val, hyst, 0);
      res.ThrowOnFailure();
   }

   #endregion ILowFlowCutOff implementation
}
