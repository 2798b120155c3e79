/*
 * Reads and writes one 16-bit time setting through EE31 time-configuration commands, selected by
 * EE31_0xD6_Idx, and scales between the device integer and the double Value by Factor.
 * ResponseTimeFeature reuses all of this and changes only the reported feature type.
 */
using Newtonsoft.Json;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features;

/// <summary>
/// Possibility for setting the interval of measurements of the device.
/// </summary>
internal class MeasurementIntervalFeature : IMeasurementInterval, IDeviceFeature
{
   #region IDeviceFeature implementation

   public virtual DeviceFeature Type => DeviceFeature.MeasurementInterval;

   #endregion IDeviceFeature implementation

   #region IMeasurementInterval implementation

   [JsonIgnore]
   public string Label
   {
      get
      {
         // A set measurand class takes precedence. LabelResourceKey is consulted only when
         // LabelMVClass is null.
         if (LabelMVClass.HasValue)
         {
            return StringLoader.MVClassString(LabelMVClass.Value);
         }
         else
         {
            return Globals.GetLocalizedString(LabelResourceKey);
         }
      }
   }

   [JsonIgnore]
   public string LabelResourceKey { get; init; }

   [JsonIgnore]
   public MVClass? LabelMVClass { get; init; }

   public double Value { get; set; }

   public Limit<double> ValueLimit { get; set; }

   [JsonIgnore]
   public string Unit => Globals.GetLocalizedString(UnitResourceKey);

   public string UnitResourceKey { get; set; }

   public async Task ReadFromDeviceAsync(
      IEE31Protocol ee31,
      OptionalReadFeatureData optionalFeatureData)
   {
      var res = await ee31.GetTimeConfAsync(EE31_0xD6_Idx);
      res.ThrowOnFailure();

      // The raw device integer times Factor, e.g. raw 50 with Factor 0.1 gives 5.0.
      Value = res.Value.UInt16 * Factor;
   }

   public async Task WriteToDeviceAsync(
      IEE31Protocol ee31,
      OptionalWriteFeatureData optionalFeatureData)
   {
      // The range check runs before any command is sent, so an out-of-range Value leaves the
      // device untouched.
      if (!ValueLimit.InRange(Value))
      {
         throw new ArgumentOutOfRangeException(nameof(Value));
      }

      // Divides back by Factor and adds 0.5 before the truncating cast, which rounds to the
      // nearest integer for non-negative results, e.g. 5.04 / 0.1 = 50.4, plus 0.5 is 50.9, which
      // becomes 50.
      var arg = new EE31Value() { UInt16 = (ushort)((Value / Factor) + 0.5) };
      var res = await ee31.SetTimeConfAsync(EE31_0xD6_Idx, arg);

      res.ThrowOnFailure();
   }

   public byte EE31_0xD6_Idx { get; set; } = 1;

   public double Factor { get; set; } = 1.0;

   #endregion IMeasurementInterval implementation
}

/// <summary>
/// Possibility for setting the response time of the device.
/// </summary>
/// <remarks>
/// This feature is implemented by EE31-0xD6 commands.
/// It contains the same implementation like <see cref="MeasurementIntervalFeature"/>, only the Type differs
/// </remarks>
internal class ResponseTimeFeature : MeasurementIntervalFeature
{
   #region override from MeasurementInterval

   public override DeviceFeature Type => DeviceFeature.ResponseTime;

   #endregion override from MeasurementInterval
}
