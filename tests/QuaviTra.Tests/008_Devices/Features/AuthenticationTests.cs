using QuaviTra.NetStd.Communication.TransmissionLayer;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Authentication;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.Tests.Devices.Features;

public class AuthenticationTests
{
    [Fact]
    public async Task Password_IsCheckedAndChanged()
    {
        var sw = System.Diagnostics.Stopwatch.StartNew();
        await using var device = await EEDeviceFactory.CreateEmulationDeviceAsync(EmulationDeviceFactory.GetDevice("Sigma 05", true), false, false);
        Console.Error.WriteLine("XX create " + sw.ElapsedMilliseconds);
        await device.InitFeaturesAsync(DeviceFeature.Basic);
        Console.Error.WriteLine("XX basic " + sw.ElapsedMilliseconds);
        await device.AuthenticateAsync(AuthLevel.Admin, "1234");
        Console.Error.WriteLine("XX auth " + sw.ElapsedMilliseconds);
        var ex = await Record.ExceptionAsync(() => device.AuthenticateAsync(AuthLevel.Admin, "9999"));
        Console.Error.WriteLine("XX wrong " + sw.ElapsedMilliseconds);
        await device.ChangeAuthAsync(AuthLevel.Admin, "1234", "4321");
        Console.Error.WriteLine("XX change " + sw.ElapsedMilliseconds);
        await device.AuthenticateAsync(AuthLevel.Admin, "4321");
        Console.Error.WriteLine("XX new " + sw.ElapsedMilliseconds);
        ex = await Record.ExceptionAsync(() => device.AuthenticateAsync(AuthLevel.Admin, "1234"));
        Console.Error.WriteLine("XX old " + sw.ElapsedMilliseconds + ex?.GetType());
    }

    [Fact]
    public async Task Roles()
    {
        await using var device = await EEDeviceFactory.CreateEmulationDeviceAsync(EmulationDeviceFactory.GetDevice("HTP501", true), false, false);
        await device.InitFeaturesAsync(DeviceFeature.Basic);
        Console.Error.WriteLine("XX " + device.IsFeatureAvailable(DeviceFeature.SensingElement));
        device.Authenticate([PCS10Role.EEUser]);
        Console.Error.WriteLine("XX " + device.IsFeatureAvailable(DeviceFeature.SensingElement));
        await device.InitFeaturesAsync(DeviceFeature.SensingElement);
        var s = await device.GetSensingElementSettingsAsync();
        Console.Error.WriteLine("XX " + s);
    }
}
