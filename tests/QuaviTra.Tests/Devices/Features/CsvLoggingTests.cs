using System.Globalization;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.CsvLogging;
using QuaviTra.NetStd.Devices.Features;
using static QuaviTra.Tests.Devices.Features.EmulatedDevice;

namespace QuaviTra.Tests.Devices.Features;

public class CsvLoggingTests
{
    private static string[] ReadLines(string file)
    {
        // The logger keeps appending while the test reads.
        using var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        return reader.ReadToEnd().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
    }

    // Waits for the first two lines of the file (up to 5 s).
    private static async Task<string[]> ReadFirstRowsAsync(string file)
    {
        string[] lines = [];
        for (var i = 0; i < 100 && lines.Length < 2; i++)
        {
            await Task.Delay(50);
            lines = File.Exists(file) ? ReadLines(file) : [];
        }
        return lines;
    }

    [Fact]
    public async Task CsvLogging_WritesRowsWithTheDeviceValues()
    {
        await using var device = await OpenAsync("EE310");
        await device.InitFeaturesAsync([DeviceFeature.CsvDataLogging, DeviceFeature.LiveValues]);
        var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "logs", "EE310.csv");

        device.SetDataLogging(true, file, new CsvSettings(true, ";", ".", 1, false, 48));
        Assert.True(device.GetDataLogging(out var path));
        Assert.Equal(file, path);
        // The first row is written on the next measurement cycle (750 ms), together with the header.
        var lines = await ReadFirstRowsAsync(file);
        device.SetDataLogging(false, null, null);
        Assert.False(device.GetDataLogging(out _));

        // Started again at once into a new file: the first cycle falls within the interval and is dropped, the next row
        // still comes with the header.
        var next = Path.ChangeExtension(file, ".2.csv");
        device.SetDataLogging(true, next, new CsvSettings(true, ";", ".", 1, false, 48));
        var nextLines = await ReadFirstRowsAsync(next);
        device.SetDataLogging(false, null, null);
        Assert.Equal(lines[0], nextLines[0]);

        var header = lines[0].Split(';');
        var row = lines[1].Split(';');
        Assert.Equal(["Device Type", "Serial Number", "TimeStamp"], header[..3]);
        Assert.Equal([device.DeviceName, device.SerialNumber.Value], row[..2]);
        // One column per live value (each line ends with the separator).
        Assert.Equal(3 + device.MeasurementValues.Count + 1, header.Length);
        Assert.Equal(header.Length, row.Length);
        // Columns are ordered by measurand code.
        var codes = device.MeasurementValues.Select(x => x.DataPoint.Measurand).Order().ToList();
        var celsius = double.Parse(row[3 + codes.IndexOf(MVCode.T)], CultureInfo.InvariantCulture);
        var fahrenheit = double.Parse(row[3 + codes.IndexOf(MVCode.T_US)], CultureInfo.InvariantCulture);
        Assert.InRange(celsius, 15, 25);
        Assert.Equal(celsius * 1.8 + 32, fahrenheit, 0.02);
    }

    [Fact]
    public async Task CsvLogging_IsRefusedByADeviceWithoutIt()
    {
        await using var device = await OpenAsync("Sigma 05");

        Assert.False(device.IsFeatureAvailable(DeviceFeature.CsvDataLogging));
        Assert.ThrowsAny<Exception>(() => device.SetDataLogging(true, Path.Combine(Path.GetTempPath(), "never.csv"), new CsvSettings()));
        Assert.False(device.GetDataLogging(out _));
    }
}
