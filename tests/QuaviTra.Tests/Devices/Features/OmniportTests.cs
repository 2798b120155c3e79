/*
 * Drives the emulated Omniport hub's feature objects: the location list, import and export of
 * collected measurement records, and the oil parameter database. The definition is the first
 * emulation IsOmniport matches, opened with Basic only; features are fetched with
 * GetOmniportFeatureAsync<T> and written back with SetOmniportFeatureAsync. ImportAsync comes
 * before GetData and ExportAsync, which work on the imported records.
 */
using QuaviTra.NetStd.Communication.TransmissionLayer;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Omniport.Features;

namespace QuaviTra.Tests.Devices.Features;

public class OmniportTests
{
    [Fact]
    public async Task Hub_InfoDataCollectingAndOilDatabase()
    {
        var definition = EmulationDeviceFactory.DeviceDefinitions(true).First(EmulationDeviceFactory.IsOmniport);
        await using var device = await EEDeviceFactory.CreateEmulationDeviceAsync(definition, false, false);
        await device.InitFeaturesAsync(DeviceFeature.Basic);
        // Serial number and firmware revision are checked right after Basic, before any feature is
        // fetched.
        Assert.Equal(("PDE00001", "V1.3.0.0"), (device.SerialNumber.Value, device.FirmwareRev.Rev.Value));
        var dir = Directory.CreateTempSubdirectory().FullName;

        var collecting = await device.GetOmniportFeatureAsync<OmniportFeatureDataCollecting>();
        Assert.Equal(20, collecting.Locations.Count);
        collecting.Locations.First().Content = "Tank 1";
        await device.SetOmniportFeatureAsync(collecting);
        var json = Path.Combine(dir, "collected.json");
        File.WriteAllText(json, """
            [{"Device":"Omniport 40","SensorList":[{"Port":1,"Type":"EE360","Measurings":[
              {"Name":"T","Value":21.5,"Unit":"°C","Error":"OK"},{"Name":"aw","Value":0.5,"Unit":"","Error":"OK"}]}],
              "Recording":{"Timestamp (UTC)":"2024-01-02T03:04:05","Location":"Tank 1"}}]
            """);
        await collecting.ImportAsync(json);
        // Imported measurands are named as Name [Unit], so the unitless aw becomes "aw []".
        Assert.Equal(["T [°C]", "aw []"], collecting.ImportedMeasurands);
        // The third argument limits the selection to the T [°C] column, which is the only
        // measurand column in the exported header.
        collecting.GetData([], [], ["T [°C]"]);
        var csv = Path.Combine(dir, "collected.csv");
        await collecting.ExportAsync(csv, ".");
        var rows = File.ReadAllLines(csv);
        // A header plus one row for the single imported record.
        Assert.Equal(("Location;Sensor;Timestamp;T [°C]", 2), (rows[0], rows.Length));
        Assert.StartsWith("Tank 1;EE360;", rows[1]);

        var oils = await device.GetOmniportFeatureAsync<OmniportFeatureOilDatabase>();
        Assert.Equal("Test Oil", Assert.Single(oils.OilParameters).Description);
        oils.OilParameters[0].A = 12.5;
        var oilFile = Path.Combine(dir, "oils.json");
        await oils.Export(oilFile);
        // Emptying the list first shows that the values checked below come from the file and not
        // from the object.
        oils.OilParameters = [];
        // Import returns an empty string here for a file it wrote itself.
        Assert.Equal(string.Empty, await oils.Import(oilFile));
        Assert.Equal(12.5, Assert.Single(oils.OilParameters).A);
        await device.SetOmniportFeatureAsync(oils);
    }

    [Fact]
    public async Task Hub_ImportsARecordWithoutSensorList()
    {
        var definition = EmulationDeviceFactory.DeviceDefinitions(true).First(EmulationDeviceFactory.IsOmniport);
        await using var device = await EEDeviceFactory.CreateEmulationDeviceAsync(definition, false, false);
        await device.InitFeaturesAsync(DeviceFeature.Basic);
        var collecting = await device.GetOmniportFeatureAsync<OmniportFeatureDataCollecting>();
        var json = Path.Combine(Directory.CreateTempSubdirectory().FullName, "collected.json");
        File.WriteAllText(json, """
            [{"Device":"Omniport 40","Recording":{"Timestamp (UTC)":"2024-01-02T03:04:05","Location":"Tank 2"}},
             {"Device":"Omniport 40","SensorList":[{"Port":1,"Type":"EE360","Measurings":[{"Name":"T","Value":21.5,"Unit":"°C","Error":"OK"}]}],
              "Recording":{"Timestamp (UTC)":"2024-01-02T03:04:05","Location":"Tank 1"}}]
            """);
        await collecting.ImportAsync(json);
        Assert.Equal(["EE360"], collecting.ImportedSensors);
        // The record without SensorList is imported without an error but adds neither a sensor nor
        // a data item, leaving Tank 1 as the only item.
        Assert.Equal("Tank 1", Assert.Single(collecting.GetData([], [], []).Items).Location);
    }
}
