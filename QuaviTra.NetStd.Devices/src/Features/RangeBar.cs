/*
 * Keeps range-bar limits per measurand class and keeps them in step with a device over the EE31
 * protocol. Each class holds one limit pair in a stored code, and GetLimit and SetLimit convert
 * between that code and the caller's code of the same class. ReadFromDeviceAsync rebuilds the map
 * from device answers, keeping only the classes the device accepts. After a read, GetLimit and
 * SetLimit throw for classes that were dropped, and CheckAvailableDataPoints hides them.
 * WriteToDeviceAsync sends the enable state, then every limit pair, then may switch the bar's
 * direction mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Logging;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using Microsoft.Extensions.Logging;

namespace QuaviTra.NetStd.Devices.Features;

/// <summary>
/// Limit pair held in MVCode's units. When MVCode is null, no conversion is ever done, and device
/// reads and writes use the first code of the class.
/// </summary>
internal class RangeBarLimitDTO(MVCode? mvCode = null)
{
    public MVCode? MVCode { get; } = mvCode;

    public float Lower { get; set; }

    public float Upper { get; set; }
}

internal class RangeBar : IRangeBarSettings, IRangeBarLimits
{
    private static readonly ILogger Logger = LogManager.GetLogger(nameof(RangeBar));

    public bool IsEnabled { get; set; }

    /// <summary>
    /// Defaults to 1 when the initializer does not set it.
    /// </summary>
    public int NrOfLinesAvailable { get; init; } = 1;

    /// <summary>
    /// Empty by default, so RangeBarAvailable returns false until display modes are given.
    /// </summary>
    public DisplayMode[] PossibleDisplayModes { get; init; } = [];

    /// <summary>
    /// Keyed by measurand class, so codes of the same class share one entry. ReadFromDeviceAsync
    /// replaces the whole dictionary.
    /// </summary>
    public Dictionary<MVClass, RangeBarLimitDTO> MVClassToLimitMap { get; set; } = [];

    /// <summary>
    /// WriteToDeviceAsync changes the direction mode only when this index and both direction flags
    /// are non-null.
    /// </summary>
    [JsonIgnore]
    public byte? SwitchRangeBarDirectionCmdD5Idx { get; init; }

    [JsonIgnore]
    public bool? RangeBarUnidirectional { get; init; }

    public bool? RangeBarBidirectional { get; init; }

    public (float lowerLimit, float upperLimit) GetLimit(MVCode code)
    {
        // Codes are grouped by class, so any code of a stored class is accepted here.
        var mvClass = MVEnumerator.GetClass(code);


        if (!MVClassToLimitMap.TryGetValue(mvClass, out var value))
        {
            throw new NotSupportedException($"{code} is not supported");
        }

        // Returns the stored values as they are when the code matches or the entry has no code of
        // its own.
        if (code == value.MVCode || value.MVCode == null)
        {
            return (value.Lower, value.Upper);
        }

        // Converts from the stored code to the requested one. Results come back in input order,
        // lower first, and are cast back to float.
        var newValues = MVConverter.ConvertMeasurements(value.MVCode.Value, code, [value.Lower, value.Upper]);
        return ((float)newValues.ElementAt(0), (float)newValues.ElementAt(1));
    }

    public void CheckAvailableDataPoints(ref IReadOnlyCollection<IDataPointConfiguration> availableDataPoints)
    {
        // Replaces the caller's collection with a new list holding only data points whose
        // measurand class has a limit entry.
        availableDataPoints = availableDataPoints.Where(x => MVClassToLimitMap.ContainsKey(MVEnumerator.GetClass(x.Measurand))).ToList();
    }

    public void SetLimit(MVCode code, float lower, float upper)
    {
        var mvClass = MVEnumerator.GetClass(code);

        if (!MVClassToLimitMap.TryGetValue(mvClass, out var value))
        {
            throw new NotSupportedException($"{code} is not supported");
        }

        // Same no-conversion rule as GetLimit, so a null stored code keeps the caller's numbers
        // unchanged.
        if (code == value.MVCode || value.MVCode == null)
        {
            MVClassToLimitMap[mvClass].Lower = lower;
            MVClassToLimitMap[mvClass].Upper = upper;
            return;
        }

        // Converts in the opposite direction to GetLimit, from the caller's code into the stored
        // code, so the map always holds values in the stored units.
        var newValues = MVConverter.ConvertMeasurements(code, value.MVCode.Value, [lower, upper]);
        MVClassToLimitMap[mvClass].Lower = (float)newValues.ElementAt(0);
        MVClassToLimitMap[mvClass].Upper = (float)newValues.ElementAt(1);
    }

    public async Task ReadFromDeviceAsync(IEE31Protocol ee31)
    {
        var rangeBarState = await ee31.GetRangeBarStateAsync().ConfigureAwait(false);
        rangeBarState.ThrowOnFailure();

        IsEnabled = rangeBarState.IsOn;

        // A fresh map, so classes the device rejects are dropped rather than keeping stale limits.
        var checkedLimitMap = new Dictionary<MVClass, RangeBarLimitDTO>();

        foreach (var limitMap in MVClassToLimitMap)
        {
            // Uses the same code choice as WriteToDeviceAsync, so reads and writes address the
            // same measurand.
            var codeToRead = limitMap.Value.MVCode ?? MVEnumerator.GetFirstCodeOfClass(limitMap.Key);
            var rangeBarLimit = await ee31.GetRangeBarLimitsAsync((byte)codeToRead).ConfigureAwait(false);
            
            if (rangeBarLimit.Code != EECmdResultCode.Success)
            {
                // A rejected class is logged and skipped rather than failing the whole read.
                Logger.LogWarning("Range bar measurand {mv} not supported ({error})", codeToRead, rangeBarLimit.Code);
                continue;
            }

            // Reuses the existing DTO instance, which keeps its MVCode, and overwrites its limits
            // with the device values.
            checkedLimitMap[limitMap.Key] = limitMap.Value;
            checkedLimitMap[limitMap.Key].Lower = rangeBarLimit.LowerLimit;
            checkedLimitMap[limitMap.Key].Upper = rangeBarLimit.UpperLimit;
        }

        MVClassToLimitMap = checkedLimitMap;
    }


    public async Task WriteToDeviceAsync(IEE31Protocol ee31, IEnumerable<MVCode> selectedDisplayMeasurands)
    {
        // The state is written first; a failure throws before any limits are sent.
        var rangeBarStateResult = await ee31.SetRangeBarStateAsync(new(IsEnabled)).ConfigureAwait(false);
        rangeBarStateResult.ThrowOnFailure();

        foreach(var group in MVClassToLimitMap)
        {
            var mvToWrite = group.Value.MVCode ?? MVEnumerator.GetFirstCodeOfClass(group.Key);
            var rangeBarLimits = await ee31.SetRangeBarLimitsAsync(new((byte)mvToWrite, group.Value.Lower, group.Value.Upper)).ConfigureAwait(false);
            // The first rejected limit pair throws, and any classes after it stay unwritten.
            rangeBarLimits.ThrowOnFailure();
        }

        // Returns without touching the direction mode if the device data is incomplete or no
        // display measurand is selected.
        if (SwitchRangeBarDirectionCmdD5Idx == null || RangeBarBidirectional == null || RangeBarUnidirectional == null || !selectedDisplayMeasurands.Any())
        {
            return;
        }

        // Only the first selected measurand decides the direction.
        var firstMvCode = selectedDisplayMeasurands.First();
        var bUnidirectional = true;
        // Bidirectional only when the limits straddle zero. For example, -20..50 gives
        // bidirectional, while 0..100 stays unidirectional because 0 is not below zero. A class
        // missing from the map also stays unidirectional.
        if (MVClassToLimitMap.TryGetValue(MVEnumerator.GetClass(firstMvCode), out var group2) && group2.Lower < 0f && group2.Upper > 0f)
        {
            bUnidirectional = false;
        }

        // Maps each direction flag to the byte written at the mode-config index.
        var uniDirectionalValue = (bool)RangeBarUnidirectional ? EE31Value.Byte1 : EE31Value.Byte0;
        var biDirectionalValue = (bool)RangeBarBidirectional ? EE31Value.Byte1 : EE31Value.Byte0;

        var modeConfResult = await ee31.GetModeConfAsync(new((byte)SwitchRangeBarDirectionCmdD5Idx)).ConfigureAwait(false);
        // Any byte other than the unidirectional value counts as bidirectional.
        var isUnidirectional = (modeConfResult.Value.Byte == uniDirectionalValue.Byte);

        // Writes only when the wanted mode differs from the device's current one. Each switch is
        // followed by a reset of product-specific parameters.
        if (bUnidirectional && !isUnidirectional)
        {
            // Change range bar to UNIDIRECTIONAL
            Logger.LogDebug("Switch linear gauge to unidirectional (0xD5, {idx}, {value})", (byte)SwitchRangeBarDirectionCmdD5Idx, uniDirectionalValue.Byte);
            await ee31.SetModeConfAsync(new((byte)SwitchRangeBarDirectionCmdD5Idx, uniDirectionalValue)).ConfigureAwait(false);
            await ee31.ResetAsync(ResetCmdMode.ProductSpecificParameters).ConfigureAwait(false);
        }
        else if (!bUnidirectional && isUnidirectional)
        {
            // Change range bar to BIDIRECTIONAL
            Logger.LogDebug("Switch linear gauge to bidirectional (0xD5, {idx}, {value})", (byte)SwitchRangeBarDirectionCmdD5Idx, biDirectionalValue.Byte);
            await ee31.SetModeConfAsync(new((byte)SwitchRangeBarDirectionCmdD5Idx, biDirectionalValue)).ConfigureAwait(false);
            await ee31.ResetAsync(ResetCmdMode.ProductSpecificParameters).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// A null mode returns false.
    /// </summary>
    public bool RangeBarAvailable(DisplayMode? mode)
    {
        return mode is not null && PossibleDisplayModes.Contains((DisplayMode)mode);
    }
}
