/*
 * Holds an on/off state for the built-in LED plus one value range per measurand, and transfers
 * them with status-indication and laminar-flow-state-range commands. The device stores each range
 * in its base unit, the first of its AvailableUnits, while the range is shown in its SelectedUnit.
 * Reads therefore convert from the base unit to the selected unit, and writes convert back.
 * Reading also keeps the optional feature data, which ResetValues later uses to reset every range
 * to its measurand limits.
 */
using System.Collections.Generic;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features;

/// <summary>
/// Specifies the range of the optical status indication (built-in status LED).
/// </summary>
/// <remarks>
/// This function is only available for device <i>without µSD card</i>
/// </remarks>
internal class OpticalStatusIndication : IOpticalStatusIndication, IDeviceFeature
{
   #region local fields

   /// <summary>
   /// The data that is read from a device only when this feature is read
   /// </summary>
   private OptionalReadFeatureData _featureData;

   #endregion local fields

   #region IOpticalStatusIndication implementation

   public DeviceFeature Type => DeviceFeature.OpticalStatusIndication;

   public bool State  { get; set; }

   public async Task ReadFromDeviceAsync(
      IEE31Protocol ee31,
      OptionalReadFeatureData optionalFeatureData)
   {
      // Kept for ResetValues, which therefore needs at least one prior read.
      _featureData = optionalFeatureData;

      var res = await ee31.GetStatusIndicationAsync();
      res.ThrowOnFailure();
      State = res.IsOn;

      foreach (var modeRange in ModeRanges.Cast<OpticalStatusIndicationRange>())
      {
         var baseUnit = modeRange.AvailableUnits.First();

         // The device is always asked for the range in the base unit, whichever unit is currently
         // selected.
         var resp = await ee31.GetLaminarFlowStateRangeAsync((int)baseUnit);
         resp.ThrowOnFailure();

         // The limits follow the selected unit, so they match the converted Lower and Upper set
         // below.
         var lim = optionalFeatureData.GetMVLimit(modeRange.SelectedUnit);
         modeRange.ValueLimit.Lower = (float)lim.Lower;
         modeRange.ValueLimit.Upper = (float)lim.Upper;

         modeRange.Lower = (float)MVConverter.ConvertMeasurement(baseUnit, modeRange.SelectedUnit, resp.Min);
         modeRange.Upper = (float)MVConverter.ConvertMeasurement(baseUnit, modeRange.SelectedUnit, resp.Max);
      }
   }

   public async Task WriteToDeviceAsync(
      IEE31Protocol ee31,
      OptionalWriteFeatureData optionalFeatureData)
   {
      // State is written before the ranges. If a later range fails, the state and any ranges
      // already sent stay changed on the device.
      var res = await ee31.SetStatusIndicationAsync(State);
      res.ThrowOnFailure();

      foreach (var modeRange in ModeRanges.Cast<OpticalStatusIndicationRange>())
      {
         var measurand  = modeRange.AvailableUnits.First();
         var minValue   = (float)MVConverter.ConvertMeasurement(modeRange.SelectedUnit, measurand, modeRange.Lower);
         var maxValue   = (float)MVConverter.ConvertMeasurement(modeRange.SelectedUnit, measurand, modeRange.Upper);

         // The check compares the converted base-unit values, i.e. the values actually sent.
         if (minValue > maxValue)
         {
            throw new ArgumentException("Lower > Upper");
         }
         var ret        = await ee31.SetLaminarFlowStateRangeAsync((int)measurand, minValue, maxValue);

         ret.ThrowOnFailure();
      }
   }

   /// <summary>
   /// Sets each range to the full limit of its selected unit, using the data stored by the last
   /// ReadFromDeviceAsync. Nothing is sent to the device.
   /// </summary>
   public void ResetValues()
   {
      foreach (var modeRange in ModeRanges.Cast<OpticalStatusIndicationRange>())
      {
         var lim = _featureData.GetMVLimit(modeRange.SelectedUnit);
         modeRange.Lower = (float)lim.Lower;
         modeRange.Upper = (float)lim.Upper;
      }
   }

   public IReadOnlyCollection<IOpticalStatusIndicationRange> ModeRanges { get; init; } = Array.Empty<IOpticalStatusIndicationRange>();

   #endregion IOpticalStatusIndication implementation
}

/// <summary>
/// Specifies the range of the optical status indication (built-in status LED) for one measurand, e.g. the humidity range
/// of the LED.
/// </summary>
internal class OpticalStatusIndicationRange : SelectableUnitBase, IOpticalStatusIndicationRange
{
   #region IOpticalStatusIndicationRange implementation

   public float Lower { get; set; }

   public float Upper { get; set; }

   #endregion IOpticalStatusIndicationRange implementation

   #region types, constants and contained fields

   /// <summary>
   /// Starts unbounded and is narrowed to the measurand limits on each read.
   /// </summary>
   public Limit<float> ValueLimit { get; set; } = new Limit<float>( float.MinValue, float.MaxValue);

   protected override void UnitChanged(
      MVCode oldUnit,
      MVCode newUnit)
   {
      // A default old unit means no unit was set before, so there are no values to convert.
      if (oldUnit != default)
      {
         // Converts both bounds and both limits in one call so all four end up in the same unit.
         // The indices below follow this array order.
         var res = MVConverter.ConvertMeasurements(oldUnit, newUnit, new double[] { Lower, Upper, ValueLimit.Lower, ValueLimit.Upper }).ToArray();

         Lower               = (float)res[0];
         Upper               = (float)res[1];
         ValueLimit.Lower    = (float)res[2];
         ValueLimit.Upper    = (float)res[3];

         NotifyPropertyChanged(nameof(Lower));
         NotifyPropertyChanged(nameof(Upper));
         NotifyPropertyChanged(nameof(ValueLimit));
      }
   }
   #endregion types, constants and contained fields
}
