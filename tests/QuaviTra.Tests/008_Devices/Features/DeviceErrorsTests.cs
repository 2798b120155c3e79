using QuaviTra.NetStd.Communication.TransmissionLayer;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.Tests.Devices.Features;

public class DeviceErrorsTests
{
    [Fact]
    public async Task DeviceErrors_AreQuit_UserTextIsWrittenAndReadBack()
    {
        // The Sigma 05 emulation holds one historic error (13, info 2) that can be quit.
        await using var device = await EEDeviceFactory.CreateEmulationDeviceAsync(EmulationDeviceFactory.GetDevice("Sigma 05", true), false, false);
        await device.InitFeaturesAsync(DeviceFeature.Basic);
        await device.InitFeaturesAsync(DeviceFeature.DeviceErrors, DeviceFeature.UserText);

        var error = Assert.Single(await device.GetDeviceErrorsAsync());
        Assert.Equal((ErrorCode.DeviceNotAdjusted, 2, true), (error.Code, (int)error.InfoCode, error.CanBeQuit));
        await error.QuitAsync();
        Assert.Empty(await device.GetDeviceErrorsAsync());

        await device.SetUserTextAsync("Hall 3");
        await device.InitFeaturesAsync(DeviceFeature.UserText);
        Assert.Equal("Hall 3", await device.GetUserTextAsync());

        // BACnet properties exist only on BACnet devices; no emulated model is one.
        Assert.Null(await device.GetBACnetAsync());
    }
}
