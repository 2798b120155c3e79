/*
 * Reads the display setup of an EE31-protocol device into one settings object plus one line entry
 * per measurand code the display reports, and writes lines and settings back. Reading starts from
 * the device configuration and loads the measurand codes. When the configuration asks for it,
 * reading narrows the modes and measurands to the running application. It then builds the lines
 * and attaches range bar limits and per-line precision. Writing sends the mode bits with one
 * measurand byte per line, then the range bar settings, then the precisions.
 */
namespace QuaviTra.NetStd.Devices.Features;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Configuration;
using QuaviTra.NetStd.Devices.Features.Display;

internal class DisplayWindowLine : IDisplayWindowLine
{
    public IReadOnlyCollection<IDataPointConfiguration> AvailableDataPoints { get; set; } = [];
    public bool Enabled { get; set; }
    public bool IsReadOnly { get; set; }
    /// <summary>
    /// ReadLinesAsync sets 3 on each line it creates before PrecisionPerLineAndMeasurand.ReadAsync
    /// runs on the lines.
    /// </summary>
    public byte Precision { get; set; } = 2;
    public IRangeBarLimits? RangeBarLimits { get; set; }
    public IDataPointConfiguration? SelectedDataPoint { get; set; }

    public static async Task<(DisplaySettings Settings, IReadOnlyCollection<IDisplayWindowLine> Lines)> ReadLinesAsync(
        IEE31Protocol ee31, IDeviceConfiguration deviceConfig, IReadOnlyCollection<IDataPointConfiguration> availableDataPoints)
    {
        DisplaySettings dispSettings = new()
        {
            AvailableOrientations = deviceConfig.DisplayOrientations,
            AvailablePrecisionsPerMeasurand = new(deviceConfig.DisplayAvailablePrecisions),
            SupportsLineDisabling = deviceConfig.DisplayLineDisabling,
        };
        List<DisplayWindowLine> wndLines = [];

        // A code of MVCode.None marks a line that ends up disabled when the device supports line
        // disabling.
        var dispMeasurands = await dispSettings.LoadCodesFromDeviceAsync(ee31, deviceConfig);
        IReadOnlyCollection<DisplayMode> displayModes = deviceConfig.DisplayModes;
        MVCode[]? limitedMeasurands = default;

        // Check if available modes / measurands should be limited depending on the currently selected application.
        if (deviceConfig.DisplayModeLimitedByApplication.Any() || deviceConfig.DisplayMVCodesLimitedByApplication.Any())
        {
            // The application ID is read only when some limit table exists. Without an ID, both
            // limits are skipped, and the configured modes and all data points stay.
            var appId = await DifferentialPressureApplications.TryGetApplicationIdAsync(ee31);
            if (appId.HasValue && deviceConfig.DisplayModeLimitedByApplication.Any())
            {
                // If the application has no entry, the configured display modes are kept.
                if (deviceConfig.DisplayModeLimitedByApplication.TryGetValue(appId.Value, out var limitedModes))
                {
                    displayModes = limitedModes;
                }
            }

            if (appId.HasValue && deviceConfig.DisplayMVCodesLimitedByApplication.Any())
            {
                // If the ID has no entry, TryGetValue leaves limitedMeasurands null, so no data
                // point filter is applied.
                deviceConfig.DisplayMVCodesLimitedByApplication.TryGetValue(appId.Value, out limitedMeasurands);
            }
        }

        // Passed by ref, so the range bar settings can replace the collection of data points that
        // the lines offer.
        deviceConfig.RangeBarSettings?.CheckAvailableDataPoints(ref availableDataPoints);

        dispSettings.AvailableModes = displayModes;
        // A stored mode that the narrowed list does not offer is replaced by the list's first
        // mode, and an empty list keeps the mode. Example: mode B with available modes [A, C]
        // becomes A.
        if (dispSettings.Mode.HasValue &&
            (dispSettings.AvailableModes.Count > 0) &&
            !dispSettings.AvailableModes.Contains(dispSettings.Mode.Value))
        {
            dispSettings.Mode = dispSettings.AvailableModes.First();
        }

        foreach (var meas in dispMeasurands)
        {
            if (limitedMeasurands != null)
            {
                availableDataPoints = availableDataPoints.Where(x => limitedMeasurands.Contains(x.Measurand)).ToList();
            }

            // SingleOrDefault throws if two available data points share the measurand, and gives
            // null if none matches.
            var dataPoint = availableDataPoints.SingleOrDefault(x => x.Measurand == meas);
            // A line is enabled when it has a real measurand with a matching data point, or in
            // every case when the device cannot disable lines.
            wndLines.Add(new DisplayWindowLine()
            {
                AvailableDataPoints = availableDataPoints,
                Enabled = ((meas != MVCode.None) && (dataPoint != null)) || !dispSettings.SupportsLineDisabling,
                SelectedDataPoint = dataPoint,
                Precision = 3,
                IsReadOnly = deviceConfig.DisplayLinesReadOnly,
            });
        }

        if (deviceConfig.RangeBarSettings is { NrOfLinesAvailable: > 0 } rangeBar)
        {
            await rangeBar.ReadFromDeviceAsync(ee31);

            dispSettings.RangeBarSettings = rangeBar;
            for (int i = 0; i < Math.Min(rangeBar.NrOfLinesAvailable, wndLines.Count); i++)
            {
                wndLines[i].RangeBarLimits = rangeBar;
            }
        }

        await PrecisionPerLineAndMeasurand.ReadAsync(ee31, wndLines, dispSettings);

        return (dispSettings, wndLines);
    }

    public static async Task WriteLinesAsync(IEE31Protocol ee31, IReadOnlyCollection<IDisplayWindowLine> displayWindowLines, DisplaySettings settings)
    {
        // Disabled lines and lines without a data point are written as measurand byte 0, keeping
        // one byte per line.
        var displayLines = displayWindowLines.Select(x => x.Enabled && (x.SelectedDataPoint != null) ? (byte)x.SelectedDataPoint.Measurand : (byte)0).ToArray();

        await ee31.SetDisplayModeAsync(new(settings.ModeBits, displayLines));

        if (settings.RangeBarSettings is RangeBar rangeBar)
        {
            // The range bar stays enabled only if the current mode allows it. This clears the flag
            // on the shared settings object itself before writing.
            rangeBar.IsEnabled &= settings.RangeBarSettingsAvailableByMode;
            // Only the measurands of enabled lines that have a data point go to the range bar, in
            // line order.
            await rangeBar.WriteToDeviceAsync(ee31, displayWindowLines.Where(x => x.Enabled && x.SelectedDataPoint != null).Select(x => x.SelectedDataPoint!.Measurand));
        }

        await PrecisionPerLineAndMeasurand.WriteAsync(ee31, displayWindowLines, settings);
    }
}
