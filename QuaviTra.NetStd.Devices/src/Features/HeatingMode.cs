/*
 * Keeps one heating mode's on/off state and moves it to and from the device through the EE31
 * mode-configuration command at index EE31_0xD5_Idx. Name gives a localized label for Mode. Only
 * Switch is serialized to JSON.
 */
using System.Text.Json.Serialization;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;

#nullable disable

namespace QuaviTra.NetStd.Devices.Features;

class HeatingMode : IHeatingMode, IDeviceFeature
{
    public HeatingMode()
    {
    }

    public DeviceFeature Type => DeviceFeature.HeatingModeSettings;

    [JsonIgnore]
    public string Name
    {
        get
        {
            // Only Probe and Sensor have a label; reading Name with any other Mode throws.
            return Mode switch
            {
                HeatingType.Probe => AppResources.ResourceManager.GetString(nameof(AppResources.heatingmode_Probe)),
                HeatingType.Sensor => AppResources.ResourceManager.GetString(nameof(AppResources.heatingmode_Sensor)),
                _ => throw new ArgumentException($"Unknown mode: {Mode}"),
            };
        }
    }

    [JsonIgnore]
    public byte EE31_0xD5_Idx { get; set; }

    [JsonIgnore]
    public HeatingType Mode { get; set; }

    /// <summary>
    /// the state of the heating condition.
    /// true: heating is on.
    /// false: heating is off.
    /// </summary>
    public bool Switch { get; set; }

    public async Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData)
    {
        // Read mode activation state.
        var heatingActiveResult = await ee31.GetModeConfAsync(new(EE31_0xD5_Idx));
        heatingActiveResult.ThrowOnFailure();
        // Any nonzero byte counts as on. A failed read throws on the line above and leaves Switch
        // unchanged.
        Switch = heatingActiveResult.Value.Byte != 0;
    }

    /// <summary>
    /// Writes Byte1 for on and Byte0 for off at the same index the read uses, and throws if the
    /// device reports a failure.
    /// </summary>
    public async Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData)
    {
        // Write mode activation state.
        (await ee31.SetModeConfAsync(new(EE31_0xD5_Idx, Switch ? EE31Value.Byte1 : EE31Value.Byte0))).ThrowOnFailure();
    }
}
