using System.Reflection;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.TransmissionLayer;
using QuaviTra.NetStd.Devices.Authentication;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Features.Histograms;
using static QuaviTra.Tests.Devices.Features.EmulatedDevice;

namespace QuaviTra.Tests.Devices.Features;

public class LogDataTests
{
    [Fact]
    public async Task LogData_IsDownloadedToCsv()
    {
        await using var device = await OpenAsync("EE310", DeviceFeature.LogDataDownload);
        var info = await device.GetLogDataInfoAsync();
        var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "log.csv");

        await device.ReadLogDataAsync(file, null, null, 1, info.AvailableMeasurands.Select(x => x.Measurand).Take(2).ToArray(), CancellationToken.None);

        // Header and the emulation's four samples of two values each.
        var lines = File.ReadAllLines(file);
        Assert.Equal(5, lines.Length);
        Assert.EndsWith($";{10f:F3};{40f:F3}", lines[1]);
        Assert.True(info.OldestSampleUTC < info.YoungestSampleUTC);

        // The screen polls the info each second: once the log is erased on the same link, the poll shows it empty.
        Assert.NotEqual(0, info.MemoryUsagePercent);
        var link = (ITransmissionLayer)device.GetType().GetProperty("TransmissionLayer", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(device);
        await EECommProtocolFactory.GetEE31Protocol(link).ClearLogAsync();
        Assert.Equal(0, (await device.GetLogDataInfoAsync()).MemoryUsagePercent);
    }

    [Fact]
    public async Task EventLogAndHistograms_AreReadAndExported()
    {
        await using var device = await OpenAsync("HTS801", DeviceFeature.EventLog, DeviceFeature.Histogram);
        var dir = Directory.CreateTempSubdirectory().FullName;

        var eventLog = await device.GetEventLogAsync(_ => { });
        var events = await eventLog.DownloadEvents([PCS10Role.Service]);
        Assert.NotEmpty(events);
        // "Power on" is a service-only event.
        Assert.True(eventLog.GetEvents([PCS10Role.User]).Count < events.Count);
        var json = Path.Combine(dir, "events.json");
        await eventLog.ExportEvents(json, device.DeviceName, device.SerialNumber.Value);
        Assert.Equal(events.Count, (await eventLog.ImportEvents(json, [PCS10Role.Service])).Count);

        var histograms = await device.GetHistogramsAsync();
        // The emulation answers every counter with 10: each range of a histogram sums alike.
        Assert.Equal(6, histograms.Histograms.Count);
        Assert.All(histograms.Histograms, h => Assert.Single(h.Values.Select(v => v.Value).Distinct()));
        // The probe's humidity histograms count over relative humidity.
        Assert.Equal(2, histograms.Histograms.Count(h => h.Type.HasFlag(HistogramType.RH) && h.UnitX == "%RH"));
        await histograms.Export(dir, device.SerialNumber.Value);
        Assert.Equal(4, Directory.GetFiles(dir, "*.csv").Length);
    }
}
