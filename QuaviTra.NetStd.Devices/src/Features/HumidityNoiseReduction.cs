/*
 * Switches the device's humidity noise filter on or off and sets its filter coefficient through
 * EE31 mode-configuration commands at two indices, 30 and 31 by default. The feature counts as
 * available when its on/off index can be read at all. Reading refreshes only Active, while writing
 * sends both the switch and FilterCoefficient.
 */
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features;

class HumidityNoiseReduction : IHumidityNoiseReduction, IDeviceFeature
{
    public DeviceFeature Type => DeviceFeature.HumidityNoiseReduction;

    public bool Active
    {
        get;
        set;
    }

    /// <summary>
    /// EE31 D5 index for on/off switch
    /// </summary>
    public byte CmdD5IndexOnOff { get; init; } = 30;

    /// <summary>
    /// EE31 D5 index for filter coefficient
    /// </summary>
    public byte CmdD5IndexFilterCoefficient { get; init; } = 31;

    /// <summary>
    /// Get or set filter coefficient
    /// </summary>
    public float FilterCoefficient { get; init; } = 0.1f;

    /// <summary>
    /// Limits od the filter coefficient
    /// </summary>
    public Limit<float> FilterCoefficientLimits { get; init; } = new(0.01f, 1.0f);

    /// <inheritdoc />
    public async Task<bool> IsAvailable(IEE31Protocol ee31)
    {
        // A failed read reports the feature as unavailable instead of throwing.
        return (await ReadActive(ee31)).Item1;
    }

    /// <inheritdoc />
    public async Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData)
    {
        // Only the on/off state is read back; FilterCoefficient keeps its initialized value.
        Active = (await ReadActive(ee31)).Item2;

    }

    /// <inheritdoc />
    public async Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData)
    {
        // The switch is written before the coefficient. Each write throws on failure, so a failed
        // switch write leaves the coefficient unsent.
        var valActive = Active ? EE31Value.Byte1 : EE31Value.Byte0;
        (await ee31.SendCommandAsync(new SetModeConfCmdParams(CmdD5IndexOnOff, valActive))).ThrowOnFailure();

        // The coefficient goes out as the float member of an EE31Value.
        var valCoefficient = new EE31Value { Float = FilterCoefficient };
        (await ee31.SendCommandAsync(new SetModeConfCmdParams(CmdD5IndexFilterCoefficient, valCoefficient))).ThrowOnFailure();
    }

    /// <summary>
    /// Returns (readable, on): (true, byte != 0) on success, and (false, false) for any other
    /// result code without throwing.
    /// </summary>
    private async Task<(bool, bool)> ReadActive(IEE31Protocol ee31)
    {
        // Read onOff
        var resp = await ee31.SendCommandAsync(new GetModeConfCmdParams(CmdD5IndexOnOff));
        if (resp.Code == EECmdResultCode.Success)
        {
            return (true, resp.Value.Byte != 0);
        }

        return (false, false);
    }
}
