/*
 * Reads and writes a device's auto-zero on/off mode and its interval over the EE31 protocol. The
 * mode query result is cached in a private field and reused by the availability check, the read
 * and the write. A successful mode reply is what marks the feature as available. A write clears
 * that cache before the interval check, so the next call asks the device again.
 */
using System;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Features;

using Common;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;

class AutoZero : IAutoZero, IDeviceFeature
{
    /// <summary>
    /// Holds the last mode reply, successful or failed; null means the device has not been asked
    /// yet or a write has cleared it.
    /// </summary>
    private GetAutoZeroModeCmdResult? _cachedAutoZeroMode;
    
    public DeviceFeature Type => DeviceFeature.AutoZero;
    
    public bool IsEnabled { get; set; }

    public uint Interval { get; set; }
    
    /// <summary>
    /// Default range that a write checks Interval against before any set command is sent.
    /// </summary>
    public Limit<uint> IntervalLimit { get; init; } = new Limit<uint>(10, 10080);
    
    public async Task<bool> IsAvailable(IEE31Protocol ee31)
    {
        bool? mode = await GetAutoZeroModeAsync(ee31);
        return mode.HasValue;
    }

    public async Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData)
    {
        bool? mode = await GetAutoZeroModeAsync(ee31);
        if (!mode.HasValue)
        {
            throw new NotSupportedException($"Feature {Type} is not available.");
        }

        GetAutoZeroIntervalCmdResult result = await ee31.GetAutoZeroIntervalAsync();
        result.ThrowOnFailure();
        
        // Both properties are assigned only after the mode and interval replies succeed, so a
        // failed interval read leaves the previous values in place.
        IsEnabled = mode.Value;
        Interval = result.IntervalMinutes;
    }

    public async Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData)
    {
        bool? mode = await GetAutoZeroModeAsync(ee31);
        if (!mode.HasValue)
        {
            throw new NotSupportedException($"Feature {Type} is not available or was never read.");
        }
        // Cleared right after the availability check, so a later IsAvailable or read queries the
        // device again instead of reusing the mode from before this write.
        _cachedAutoZeroMode = null;

        if (!IntervalLimit.InRange(Interval))
        {
            throw new ArgumentOutOfRangeException(nameof(Interval), $"Interval MUST be between {IntervalLimit.Lower} and {IntervalLimit.Upper}");
        }

        (await ee31.SetAutoZeroModeAsync(new SetAutoZeroModeCmdParams(IsEnabled))).ThrowOnFailure();
        (await ee31.SetAutoZeroIntervalAsync(new SetAutoZeroIntervalCmdParams(Interval))).ThrowOnFailure();
    }

    private async Task<bool?> GetAutoZeroModeAsync(IEE31Protocol ee31)
    {
        // A failed reply is cached too; a write throws before it would clear it, so this instance
        // keeps reporting the feature as unavailable.
        _cachedAutoZeroMode ??= await ee31.GetAutoZeroModeAsync();
        return _cachedAutoZeroMode.Code == EECmdResultCode.Success ? _cachedAutoZeroMode.IsOn : null;
    }
}
