/*
 * Round-trips an emulated EE310's configuration through an exported JSON file and checks that an
 * altered file is refused. The test exports, changes user text and working pressure on the device,
 * imports the file to restore them, then edits the file and expects ImportSettingsException with
 * the device left as it was. The InitFeaturesAsync calls between steps reload values from the
 * device before they are compared.
 */
using System.Text.Json;
using QuaviTra.NetStd.Devices.Exceptions;
using QuaviTra.NetStd.Devices.Features;
using static QuaviTra.Tests.Devices.Features.EmulatedDevice;

namespace QuaviTra.Tests.Devices.Features;

public class ExportImportTests
{
    /// <summary>
    /// The same three features are initialised on opening and again after each write or import, so
    /// the getters report the device's current state.
    /// </summary>
    private static readonly DeviceFeature[] Features = [DeviceFeature.ImportExport, DeviceFeature.UserText, DeviceFeature.WorkingPressure];

    [Fact]
    public async Task ExportedSettings_AreImportedBack_AndAFileWithAWrongHashIsRefused()
    {
        await using var device = await OpenAsync("EE310", Features);
        var userText = await device.GetUserTextAsync();
        var pressure = (await device.GetWorkingPressureAsync()).Pressure.Value;
        var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "EE310.json");

        Assert.Contains("Working pressure", await device.ExportConfigurationAsync(file, overwrite: false));
        using (var json = JsonDocument.Parse(File.ReadAllText(file)))
        {
            // The Hash property must hold Base64 text that decodes to exactly 16 bytes.
            Assert.Equal(16, Convert.FromBase64String(json.RootElement.GetProperty("Hash").GetString()!).Length);
            Assert.Equal(device.ModelText, json.RootElement.GetProperty("ModelText").GetString());
        }

        // Changed on the device and read back changed ...
        await device.SetUserTextAsync("changed");
        var workingPressure = await device.GetWorkingPressureAsync();
        workingPressure.Pressure.Value = pressure + 100;
        await device.SetWorkingPressureAsync(workingPressure);
        await device.InitFeaturesAsync(Features);
        Assert.Equal("changed", await device.GetUserTextAsync());
        Assert.Equal(pressure + 100, (await device.GetWorkingPressureAsync()).Pressure.Value);

        // ... the import writes the exported settings again.
        Assert.Contains("Working pressure", await device.ImportConfigurationAsync(file));
        await device.InitFeaturesAsync(Features);
        Assert.Equal(userText, await device.GetUserTextAsync());
        Assert.Equal(pressure, (await device.GetWorkingPressureAsync()).Pressure.Value);

        // An edited file no longer matches its hash.
        File.WriteAllText(file, File.ReadAllText(file).Replace($"\"{userText}\"", "\"edited\""));
        // Replacing the quoted user text changes the content but not the stored Hash, so the
        // import has to fail on the mismatch.
        await Assert.ThrowsAsync<ImportSettingsException>(() => device.ImportConfigurationAsync(file));
        // Reloading after the failed import shows the device still holds the text restored by the
        // earlier import.
        await device.InitFeaturesAsync(Features);
        Assert.Equal(userText, await device.GetUserTextAsync());
    }
}
