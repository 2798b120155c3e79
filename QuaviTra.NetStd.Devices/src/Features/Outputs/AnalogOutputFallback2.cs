/*
 * Handles fallback setup for devices whose outputs 1 and 2 are read and written together, keeping
 * cached values for each output. Reads go through CacheOutputConfigs, which fetches both outputs
 * with two combined commands, but only when a cache is empty or a refresh is forced. A write
 * replaces one output's cached values and then sends both outputs' settings, so the other output's
 * cached values are sent again unchanged. If either write command fails, both caches are cleared
 * so the next call fetches them from the device again.
 */
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features.Outputs;

internal class AnalogOutputFallback2 : IAnalogOutputFallback
{
    /// <summary>
    /// Optional hardware port ids that are copied into the values built for each output. They stay
    /// null when not given.
    /// </summary>
    private readonly byte? _out1HWPortId;
    private readonly byte? _out2HWPortId;
    /// <summary>
    /// Shared by reads and writes. Null means the values were never fetched or were cleared after a
    /// failed write.
    /// </summary>
    private AnalogOutputFallbackValues? _out1Cache;
    private AnalogOutputFallbackValues? _out2Cache;

    public AnalogOutputFallback2(byte? out1HWPortId = null, byte? out2HWPortId = null)
    {
        _out1HWPortId = out1HWPortId;
        _out2HWPortId = out2HWPortId;
    }

    /// <summary>
    /// Looks up the localized text for the resource key, or returns an empty string when no key is
    /// set.
    /// </summary>
    public string ModeChangeJumperWarningText
    {
        get
        {
            if (!string.IsNullOrEmpty(ModeChangeJumperWarningTextResourceKey))
            {
                return Globals.GetLocalizedString(ModeChangeJumperWarningTextResourceKey!);
            }

            return string.Empty;
        }
    }

    public string ModeChangeJumperWarningTextResourceKey
    {
        get;
        init;
    } = string.Empty;

    /// <summary>
    /// Forces a fresh fetch without throwing and reports whether both commands succeeded. This also
    /// refreshes both caches.
    /// </summary>
    public async Task<bool> IsSupportedAsync(IEE31Protocol ee31)
    {
        return await CacheOutputConfigs(ee31, true, false);
    }

    public async Task<AnalogOutputFallbackValues> ReadAsync(IEE31Protocol ee31, byte outputNr)
    {
        // With throwExc set, a failed fetch throws before any cached value is returned.
        await CacheOutputConfigs(ee31, false, true);

        if (outputNr == 1)
        {
            return _out1Cache!;
        }

        if (outputNr == 2)
        {
            return _out2Cache!;
        }

        throw new ArgumentOutOfRangeException(nameof(outputNr), "Only output nr 1 and 2 allowed");
    }

    public async Task<EECmdResultBase?> WriteAsync(IEE31Protocol ee31, byte outputNr,
        AnalogOutputFallbackValues? fallbackValues)
    {
        // Both caches must be filled so the combined command can carry the other output too. For
        // example, writing output 2 sends output 1's cached mode and range again.
        await CacheOutputConfigs(ee31, false, true);

        if (outputNr == 1)
        {
            _out1Cache = fallbackValues;
        }
        else if (outputNr == 2)
        {
            _out2Cache = fallbackValues;
        }
        else
        {
            throw new ArgumentOutOfRangeException(nameof(outputNr), "Only output nr 1 and 2 allowed");
        }

        // The first combined command sets the mode and physical range of both outputs.
        var result = await ee31.SendCommandAsync(
            new SetOut1Out2RangeCmdParams(_out1Cache.Mode == OutputMode.Voltage,
                _out1Cache.PhysRange.Lower,
                _out1Cache.PhysRange.Upper,
                _out2Cache.Mode == OutputMode.Voltage,
                _out2Cache.PhysRange.Lower,
                _out2Cache.PhysRange.Upper));

        if (result.Code != EECmdResultCode.Success)
        {
            // Clears both caches so later calls read the device again instead of trusting values
            // it did not apply.
            _out1Cache = null;
            _out2Cache = null;
            return result;
        }

        var mvResult = await ee31.SendCommandAsync(new SetOut1Out2MVAndRangeCmdParams(
            _out1Cache.Measurand, _out1Cache.MVRange.Lower, _out1Cache.MVRange.Upper,
            _out2Cache.Measurand, _out2Cache.MVRange.Lower, _out2Cache.MVRange.Upper));

        if (mvResult.Code != EECmdResultCode.Success)
        {
            _out1Cache = null;
            _out2Cache = null;
        }

        return mvResult;
    }

    /// <summary>
    /// Fetches when either cache is null or forceUpdate is set. When throwExc is false, the caches
    /// are rebuilt from whatever the results hold, and only the return value reports failure.
    /// </summary>
    private async Task<bool> CacheOutputConfigs(IEE31Protocol ee31, bool forceUpdate, bool throwExc)
    {
        if ((_out1Cache is null || _out2Cache is null) | forceUpdate)
        {
            var rangeResult = await ee31.GetOut1Out2RangeAsync();
            if (throwExc)
            {
                rangeResult.ThrowOnFailure();
            }

            var mvResult = await ee31.GetOut1Out2MVAndRangeAsync(new GetOut1Out2MVAndRangeCmdParams());
            if (throwExc)
            {
                mvResult.ThrowOnFailure();
            }

            _out1Cache = new AnalogOutputFallbackValues(
                rangeResult.Out1_Voltage ? OutputMode.Voltage : OutputMode.Current,
                mvResult.Out1_MVCode,
                new Limit<float>(mvResult.Out1_MVRangeMin, mvResult.Out1_MVRangeMax),
                new Limit<float>(rangeResult.Out1_RangeMin, rangeResult.Out1_RangeMax),
                true,
                _out1HWPortId);

            _out2Cache = new AnalogOutputFallbackValues(
                rangeResult.Out2_Voltage ? OutputMode.Voltage : OutputMode.Current,
                mvResult.Out2_MVCode,
                new Limit<float>(mvResult.Out2_MVRangeMin, mvResult.Out2_MVRangeMax),
                new Limit<float>(rangeResult.Out2_RangeMin, rangeResult.Out2_RangeMax),
                true,
                _out2HWPortId);

            // Returns true only if both combined reads report Success.
            return rangeResult.Code == EECmdResultCode.Success && mvResult.Code == EECmdResultCode.Success;
        }

        // On a cache hit, returns true without contacting the device.
        return true;
    }
}
