using QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;
using QuaviTra.NetStd.Communication.TransmissionLayer;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Omniport.Features;

namespace QuaviTra.Tests.Devices.Features;

public class OmniportTests
{
    [Fact]
    public async Task Hub()
    {
        var def = EmulationDeviceFactory.DeviceDefinitions(true).First(EmulationDeviceFactory.IsOmniport);
        await using var device = await EEDeviceFactory.CreateEmulationDeviceAsync(def, false, false);
        await device.InitFeaturesAsync(DeviceFeature.Basic);
        Console.Error.WriteLine($"XX {device.ModelText} {device.DeviceName} {device.SerialNumber.Value} {device.FirmwareRev.Rev.Value} {device.UniqueID}");
        foreach (var f in Enum.GetValues<DeviceFeature>().Where(device.IsFeatureAvailable)) Console.Error.WriteLine("XX feat " + f);
        await device.AuthenticateAsync(AuthLevel.User, "1234");

        var dc = await device.GetOmniportFeatureAsync<OmniportFeatureDataCollecting>();
        Console.Error.WriteLine("XX locs " + string.Join(",", dc.Locations.Select(l => l.Row + ":" + l.Content)));
        dc.Locations.First().Content = "Tank 1";
        await device.SetOmniportFeatureAsync(dc);
        var dir = Directory.CreateTempSubdirectory().FullName;
        var json = Path.Combine(dir, "dc.json");
        File.WriteAllText(json, """
        [{"Device":"Omniport 40","Type":"OMNIPORT40","SN":"PDE00001","Version":"V1.3.0.0",
          "SensorList":[{"Port":1,"Type":"EE360","SN":"1","Version":"1","Measurings":[{"Name":"T","Value":21.5,"Unit":"°C","Error":"OK"},{"Name":"aw","Value":0.5,"Unit":"","Error":"OK"}]}],
          "Recording":{"Timestamp (UTC)":"2024-01-02T03:04:05","Location":"Tank 1"}}]
        """);
        await dc.ImportAsync(json);
        Console.Error.WriteLine($"XX {string.Join(",", dc.ImportedLocations)} {string.Join(",", dc.ImportedSensors)} {string.Join(",", dc.ImportedMeasurands)}");
        dc.GetData([], [], ["T [°C]"]);
        var csv = Path.Combine(dir, "dc.csv");
        await dc.ExportAsync(csv, ".");
        Console.Error.WriteLine("XX " + File.ReadAllText(csv).Replace("\n", " | "));

        var oil = await device.GetOmniportFeatureAsync<OmniportFeatureOilDatabase>();
        Console.Error.WriteLine("XX oils " + string.Join(",", oil.OilParameters.Select(o => o.Description + o.A + "/" + o.B)));
        var oj = Path.Combine(dir, "oil.json");
        await oil.Export(oj);
        Console.Error.WriteLine("XX " + File.ReadAllText(oj).Replace("\n", " "));
        Console.Error.WriteLine("XX imp " + await oil.Import(oj));
        await device.SetOmniportFeatureAsync(oil);
    }
}
