/*
 * Mirrors one on/off setting of the device. ReadFromDeviceAsync fills SwitchState from the get
 * command, and WriteToDeviceAsync sends SwitchState back with the set command. Display texts go
 * through Globals.GetLocalizedString, which returns the resource key itself when no resource is
 * found.
 */
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using System.Text.Json.Serialization;

namespace QuaviTra.NetStd.Devices.Features
{
  /// <summary>
  /// A single on/off switch whose labels come from resources resolved on each access.
  /// </summary>
  internal class AutoAdjustmentBehavior : IAutoAdjustmentBehavior, IDeviceFeature
  {
    public DeviceFeature Type => DeviceFeature.AutoAdjustmentBehavior;

    /// <summary>
    /// Resource keys and resolved texts are left out of JSON, so only SwitchState is serialized.
    /// </summary>
    [JsonIgnore]
    public string HelpTextResource { get; init; } = "AutoAdjustmentBehavior_HelpText";
    [JsonIgnore]
    public string LabelTitleResource { get; init; } = "AutoAdjustmentBehavior_Title";
    [JsonIgnore]
    public string LabelTrueResource { get; init; } = "AutoAdjustmentBehavior_SwitchTrue_Label";
    [JsonIgnore]
    public string LabelFalseResource { get; init; } = "AutoAdjustmentBehavior_SwitchFalse_Label";

    /// <summary>
    /// Looked up again on every get, so a key without a resource is shown as the key text.
    /// </summary>
    [JsonIgnore]
    public string HelpText => Globals.GetLocalizedString(HelpTextResource);
    [JsonIgnore]
    public string LabelTitle => Globals.GetLocalizedString(LabelTitleResource);
    [JsonIgnore]
    public string LabelTrue => Globals.GetLocalizedString(LabelTrueResource);
    [JsonIgnore]
    public string LabelFalse => Globals.GetLocalizedString(LabelFalseResource);

    public bool SwitchState { get; set; }

    public async Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData)
    {
      var result = await ee31.SendCommandAsync(new GetAutoAdjustmentBehaviorCmdParams());
      // Throws before SwitchState is assigned, so a failed read keeps the previous value.
      result.ThrowOnFailure();

      SwitchState = result.SwitchState;
    }

    public async Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData)
    {
      // Sends SwitchState as it stands; if nothing was read or set first, the default false is
      // written.
      var result = await ee31.SendCommandAsync(new SetAutoAdjustmentBehaviorCmdParams(SwitchState));
      result.ThrowOnFailure();
    }
  }
}
