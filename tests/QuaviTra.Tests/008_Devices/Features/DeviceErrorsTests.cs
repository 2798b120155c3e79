using QuaviTra.NetStd.Communication.TransmissionLayer;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.Tests.Devices.Features;

public class DeviceErrorsTests
{
    [Fact]
    public async Task DeviceErrors_AreListedAndQuit()
    {
        await using var device = await EEDeviceFactory.CreateEmulationDeviceAsync(EmulationDeviceFactory.GetDevice("Sigma 05", true), false, false);
        await device.InitFeaturesAsync(DeviceFeature.Basic);
        Console.Error.WriteLine("XX " + device.GetType().Name + " " + device.IsFeatureAvailable(DeviceFeature.DeviceErrors) + " " + device.IsFeatureAvailable(DeviceFeature.UserText));
        var errors = await device.GetDeviceErrorsAsync();
        foreach (var e in errors) Console.Error.WriteLine($"XX {e.Code} {e.CodeValue} {e.InfoCode} {e.Severity} {e.CanBeQuit} {e.Description}");
        await errors.First().QuitAsync();
        Console.Error.WriteLine("XX after " + (await device.GetDeviceErrorsAsync()).Count);
        await device.InitFeaturesAsync(DeviceFeature.UserText);
        Console.Error.WriteLine("XX " + await device.GetUserTextAsync());
        await device.SetUserTextAsync("Hall 3");
        Console.Error.WriteLine("XX " + await device.GetUserTextAsync());
        Console.Error.WriteLine("XX bacnet " + (await device.GetBACnetAsync() == null));
    }
}
