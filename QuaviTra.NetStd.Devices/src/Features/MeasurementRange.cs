/*
 * Reads the factory lower and upper limits of one measurand from the device and formats them as a
 * display string. Writing is not supported.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.NetStd.Devices.Features;

/// <summary>
/// An indication of the measurement range for a certain <see cref="Measurand"/>.
/// </summary>
internal class MeasurementRange : IMeasurementRange, IDeviceFeature
{
   #region IMeasurementRange implementation

   /// <summary>
   /// The name of the feature
   /// </summary>
   public string Label => (MVClass == MVClass.RelativeHumidity || MVClass == MVClass.AbsoluteHumidity ? "Humidity" : MVClass.MVClassString()) + " " + AppResources.Range;

   /// <summary>
   /// The current measurement range like e.g. "0 ... 100".
   /// </summary>
   public string Range { get; private set; }

   public MVCode Measurand { get; set; }

   public DeviceFeature Type => DeviceFeature.MeasurementRange;

   private MVClass MVClass => MVEnumerator.GetClass(Measurand);

   public async Task ReadFromDeviceAsync(
      IEE31Protocol ee31,
      OptionalReadFeatureData optionalFeatureData)
   {
      // Cleared first so that a failed read leaves an empty Range rather than a previous value.
      // Unlike the other reads here, a non-success result does not throw.
      Range = string.Empty;
      var       resp = await ee31.SendCommandAsync(new GetFactoryLimitsCmdParams(0, Measurand));

      if (resp.Code == EECmdResultCode.Success)
      {
         var lowerLimit = (int)resp.LowerLimit;
         var upperLimit = (int)resp.UpperLimit;
         // Both limits are cast to int before formatting, e.g. 0 and 100 give "0..100", then a
         // space and the measurand's code string.
         Range = $"{lowerLimit}..{upperLimit} {Measurand.MVCodeString()}";
      }
   }

   public Task WriteToDeviceAsync(
      IEE31Protocol ee31,
      OptionalWriteFeatureData optionalFeatureData)
   {
      throw new NotSupportedException();
   }

   #endregion IMeasurementRange implementation
}
