using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features;

/// <summary>
/// The <i>low humidity operation</i> feature.
/// 
/// If the <i>low humidity operation</i> function is turned "on", the device does not send any updates over the humidity
/// related measurands, e.g. stays at the last valid value. Other measurands are still measured.
/// </summary>
/// <remarks>
/// This function does not exist for all devices and in this case neither read from nor write to the device is possible.
/// </remarks>
internal class LowHumidityOperation : ILowHumidityOperation, IDeviceFeature
{
   #region properties

   public bool Enabled { get; set; }

   #endregion properties

   #region ILowHumidityOperation implementation

   /// <summary>
   /// Defaults address mode-configuration index 134 with 1 as on and 0 as off; devices with another
   /// layout override these at init.
   /// </summary>
   public byte Cmd0xD5Index { get; init; } = 134;
   public EE31Value EnableValue { get; init; } = EE31Value.Byte1;
   public EE31Value DisableValue { get; init; } = EE31Value.Byte0;

   public DeviceFeature Type => DeviceFeature.LowHumidityOperation;

   public async Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData)
   {
      var       param = new GetModeConfCmdParams(Cmd0xD5Index);
      var       res   = await ee31.SendCommandAsync(param);

      res.ThrowOnFailure();

      // Any byte other than EnableValue reads as disabled, including unexpected values.
      Enabled = res.Value.Byte == EnableValue.Byte;
   }

   public async Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData)
   {
      var       param = new SetModeConfCmdParams(Cmd0xD5Index, Enabled ? EnableValue : DisableValue);
      var       res   = await ee31.SendCommandAsync(param);

      res.ThrowOnFailure();
   }

   #endregion ILowHumidityOperation implementation
}
