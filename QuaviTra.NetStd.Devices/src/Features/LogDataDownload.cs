/*
 * Reads the state of a device's data logger and downloads a time range of logged samples into a
 * semicolon-separated text file. ReadFromDeviceAsync fills in the sampling rate, memory usage and
 * oldest and youngest sample times. ReadLogDataAsync uses those times to clamp the requested
 * range, so ReadFromDeviceAsync should be called first. The download sends one init command, then
 * reads payloads until the device reports finished or aborted, raising UpdateProgressEvent from 0
 * to 100 along the way. On a UART link the baud rate is raised for the transfer and restored
 * afterwards, and collected lines are written in the finally block even when the transfer throws.
 */
using System.Globalization;
using System.Text;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.TransmissionLayer;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features;

class LogDataDownload : ILogDataDownload, IDeviceFeature
{
    #region Events

    /// <summary>
    /// Carries download progress in percent, from 0 to 100.
    /// </summary>
    public event EventHandler<int>? UpdateProgressEvent;

    #endregion

    /// <summary>
    /// Gets or sets the available measurands to download.
    /// </summary>
    public IReadOnlyCollection<(MVCode Measurand, bool IsMainMeasurand)> AvailableMeasurands { get; set; } = null!;

    #region ILogDataDownloadProvider

    /// <summary>
    /// The feature type.
    /// </summary>
    public DeviceFeature Type => DeviceFeature.LogDataDownload;

    public uint SamplingRateSec { get; private set; }
    public int MemoryUsagePercent { get; private set; }
    public DateTime OldestSampleUTC { get; private set; }
    public DateTime YoungestSampleUTC { get; private set; }

    /// <inheritdoc />
    public async Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData)
    {
        var logConfigResult = await ee31.GetLogConfigAsync();

        // A failed read does not throw; the previous values are kept.
        if (logConfigResult.Code == EECmdResultCode.Success)
        {
            SamplingRateSec = logConfigResult.SampleRateSec;
        }

        var logStatsResult = await ee31.GetLogStatsAsync();
        if (logStatsResult.Code == EECmdResultCode.Success)
        {
            // Rounds to the nearest percent: 250 of 1000 samples gives 25.0 + 0.5 = 25.5, which
            // the cast turns into 25.
            MemoryUsagePercent = (int)((double)logStatsResult.SamplesAvailable / logStatsResult.SamplesMax * 100 + 0.5);
            OldestSampleUTC = logStatsResult.OldestSample;
            YoungestSampleUTC = logStatsResult.YoungestSample;
        }
    }

    /// <inheritdoc />
    public Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData)
    {
        // Writing is not supported
        return Task.CompletedTask;
    }

    public async Task ReadLogDataAsync(IEE31Protocol ee31, string destination, DateTime? fromUTC, DateTime? toUTC, ushort stepWidth, MVCode[] mvCodes, CancellationToken cancellationToken)
    {
        if (mvCodes.Length == 0)
        {
            throw new ArgumentException("Missing measurands to read", nameof(mvCodes));
        }

        if (stepWidth == 0)
        {
            throw new ArgumentOutOfRangeException(nameof(stepWidth), "Must be >0");
        }

        // The range is only narrowed, never widened. A start before the oldest sample or an end
        // after the youngest falls back to the device bound, and null means that bound.
        DateTime utcFrom = OldestSampleUTC;
        if (fromUTC.HasValue && fromUTC > utcFrom)
        {
            utcFrom = fromUTC.Value;
        }

        DateTime utcTo = YoungestSampleUTC;
        if (toUTC.HasValue && toUTC < utcTo)
        {
            utcTo = toUTC.Value;
        }

        // This value is what the finally block restores if TryRaiseBaudRateAsync never returned.
        int originalBaud = 9600;
        StringBuilder logLines = new();
        try
        {
            UpdateProgressEvent?.Invoke(this, 0);

            // Raise baud rate if the transmission layer supports it
            if (ee31.TransmissionLayer is ITransmissionLayerUART uartLayer)
            {
                (originalBaud, _) = await uartLayer.TryRaiseBaudRateAsync(ee31);
            }

            // Send init command
            var initResult = await ee31.ReadLogDataInitAsync(new(utcFrom, utcTo, stepWidth, mvCodes));
            initResult.ThrowOnFailure();

            // Read payloads until all data are read
            bool finished = false;
            while (!finished)
            {
                // Send read command
                var result = await ee31.ReadLogDataAsync(!cancellationToken.IsCancellationRequested);
                result.ThrowOnFailure();
                // An aborted read ends the loop; progress still jumps to 100, and the lines
                // collected so far are still written.
                if (result.Aborted)
                {
                    break;
                }

                // Stop if the Finished flag is set
                finished = result.Finished;

                // Post-process payload if no error happened
                if (!finished)
                {
                    // Entries of the payload carrying the Finished flag are never written.
                    foreach (var entry in result.LogEntries)
                    {
                        // Output all measurands with time stamp separated by semicolon into a file
                        string resultLine = entry.TimestampUtc.ToLocalTime().ToString(CultureInfo.InstalledUICulture);
                        foreach (float measval in entry.Measvals)
                        {
                            // NaN leaves an empty field so columns stay aligned with the header.
                            // Values 1.5 and NaN give ";1.500;" in current-culture formatting.
                            if (float.IsNaN(measval))
                            {
                                resultLine += ";";
                            }
                            else
                            {
                                resultLine += ";" + measval.ToString("F3");
                            }
                        }

                        logLines.AppendLine(resultLine);

                        // Term: sample count from utc from / sample count from utc from to utc to
                        double currentSampleCount = entry.TimestampUtc <= utcFrom
                            ? 0
                            : Math.Abs((entry.TimestampUtc - utcFrom).TotalSeconds);
                        // Progress is the seconds elapsed since utcFrom over the length of the
                        // range. A sample 30 minutes into a 2-hour range gives 1800 / 7200 = 25%.
                        // Math.Min caps it at 100.
                        UpdateProgressEvent?.Invoke(this, Math.Min(100, (int)(currentSampleCount / (utcTo - utcFrom).TotalSeconds * 100.0)));
                    }
                }
            }

            UpdateProgressEvent?.Invoke(this, 100);
        }
        finally
        {
            // Restores the rate saved before the transfer, or 9600 if raising never completed.
            if (ee31.TransmissionLayer is ITransmissionLayerUART uartLayer)
            {
                await uartLayer.RestoreBaudRateAsync(ee31, originalBaud);
            }

            // No file is created when no entries were collected.
            if (logLines.Length > 0)
            {
                // Inserts the header row first: a localized Timestamp label, then one column per
                // requested measurand with its class and code, in mvCodes order.
                logLines.Insert(0,
                    Globals.GetLocalizedString("Timestamp") + ";" +
                    string.Join(";", mvCodes.Select(x => $"{MVEnumerator.GetClass(x).MVClassString()}  [ {x.MVCodeString()}]")) +
                    Environment.NewLine);

                using StreamWriter fileStream = new(destination, Encoding.UTF8, new()
                {
                    Access = FileAccess.Write,
                    Mode = FileMode.Create,
                });
                // FileMode.Create overwrites any existing file. CancellationToken.None lets the
                // write finish even after the download was cancelled.
                await fileStream.WriteAsync(logLines, CancellationToken.None);
                await fileStream.FlushAsync();
            }
        }
    }

    #endregion
}
