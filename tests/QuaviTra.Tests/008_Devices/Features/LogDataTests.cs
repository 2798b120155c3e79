using QuaviTra.NetStd.Communication.TransmissionLayer;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Authentication;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.Tests.Devices.Features;

public class LogDataTests
{
    private static async Task<IEEDevice> OpenAsync(string model, DeviceFeature feature)
    {
        var device = await EEDeviceFactory.CreateEmulationDeviceAsync(EmulationDeviceFactory.GetDevice(model, true), false, false);
        await device.InitFeaturesAsync(DeviceFeature.Basic);
        Assert.True(device.IsFeatureAvailable(feature));
        await device.InitFeaturesAsync(feature);
        return device;
    }

    [Fact]
    public async Task LogData_IsDownloadedToCsv()
    {
        await using var device = await OpenAsync("EE310", DeviceFeature.LogDataDownload);
        var info = await device.GetLogDataInfoAsync();
        var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "log.csv");
        var codes = info.AvailableMeasurands.Select(x => x.Measurand).Take(2).ToArray();
        await device.ReadLogDataAsync(file, null, null, 1, codes, CancellationToken.None);

        var lines = File.ReadAllLines(file);
        Assert.Equal(5, lines.Length);
    }

    [Fact]
    public async Task EventLog_IsReadAndExported()
    {
        await using var device = await OpenAsync("HTS801", DeviceFeature.EventLog);
        var log = await device.GetEventLogAsync(_ => { });
        var events = await log.DownloadEvents([PCS10Role.Service]);
        foreach (var e in events) Console.Error.WriteLine($"XX {e.Id} {e.Timestamp} {e.Description}");
        var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "events.json");
        await log.ExportEvents(file, device.DeviceName, device.SerialNumber.Value);
        Console.Error.WriteLine("XX " + File.ReadAllText(file));
    }

    [Fact]
    public async Task Histograms_AreReadAndExported()
    {
        await using var device = await OpenAsync("HTS801", DeviceFeature.Histogram);
        var feature = await device.GetHistogramsAsync();
        foreach (var h in feature.Histograms) Console.Error.WriteLine($"XX {h.Type} {h.Title} {string.Join(",", h.Values.Select(v => v.Value))}");
        var dir = Directory.CreateTempSubdirectory().FullName;
        await feature.Export(dir, device.SerialNumber.Value);
        foreach (var f in Directory.GetFiles(dir)) Console.Error.WriteLine("XX " + f + "\n" + File.ReadAllText(f));
        await feature.Histograms.First().ResetAsync();
    }
}
