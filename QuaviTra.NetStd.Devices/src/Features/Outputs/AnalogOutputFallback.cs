/*
 * Reads, checks and writes the fallback setup of a single analog output over an EE31 protocol.
 * Each operation uses two commands: one for the output mode and physical range, and one for the
 * measurand and its range. IsSupportedAsync answers false as soon as either read is not a success.
 * ReadAsync passes each result to ThrowOnFailure instead of returning a flag. WriteAsync sends the
 * physical range first and returns that result early if it fails, so the measurand command goes
 * out only after the range was accepted.
 */
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features.Outputs;

internal static class AnalogOutputFallback
{
#pragma warning disable CA1068 // not relevant in local usage
    public static async Task<bool> IsSupportedAsync(IEE31Protocol ee31, byte outputNr)
#pragma warning restore CA1068
    {
        var rangeResult = await ee31.SendCommandAsync(new GetOutputRangeCmdParams(outputNr));
        if (rangeResult.Code != EECmdResultCode.Success)
        {
            return false;
        }

        var mvResult =
            await ee31.SendCommandAsync(new GetOutputMeasurandAndRangeCmdParams(outputNr));
        if (mvResult.Code != EECmdResultCode.Success)
        {
            return false;
        }

        return true;
    }

    public static async Task<AnalogOutputFallbackValues> ReadAsync(IEE31Protocol ee31, byte outputNr)
    {
        var rangeResult = await ee31.SendCommandAsync(new GetOutputRangeCmdParams(outputNr));
        rangeResult.ThrowOnFailure();

        var mvResult = await ee31.SendCommandAsync(new GetOutputMeasurandAndRangeCmdParams(outputNr));
        mvResult.ThrowOnFailure();

        // The mode comes from the range result's Voltage flag (true gives Voltage, false gives
        // Current). The measurand range comes from the second command and the physical range from
        // the first. No hardware port id is attached here.
        return new AnalogOutputFallbackValues(
            rangeResult.Voltage ? OutputMode.Voltage : OutputMode.Current,
            mvResult.Measurand,
            new Limit<float>(mvResult.RangeMin, mvResult.RangeMax),
            new Limit<float>(rangeResult.RangeMin, rangeResult.RangeMax),
            true,
            null);
    }

#pragma warning disable CA1068 // not relevant in local usage
    public static async Task<EECmdResultBase> WriteAsync(IEE31Protocol ee31, byte outputNr,
        AnalogOutputFallbackValues fallbackValues)
#pragma warning restore CA1068
    {
        var result = await ee31.SendCommandAsync(
            new SetOutputRangeCmdParams(outputNr, fallbackValues.Mode == OutputMode.Voltage,
                fallbackValues.PhysRange.Lower,
                fallbackValues.PhysRange.Upper));
        if (result.Code != EECmdResultCode.Success)
        {
            return result;
        }

        // The measurand command's result becomes the result of the whole write.
        return await ee31.SendCommandAsync(new SetOutputMeasurandAndRangeCmdParams(outputNr,
            fallbackValues.Measurand,
            fallbackValues.MVRange.Lower,
            fallbackValues.MVRange.Upper));
    }
}
