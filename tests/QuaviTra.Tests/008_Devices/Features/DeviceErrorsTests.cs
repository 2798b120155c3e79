using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using static QuaviTra.Tests.Devices.Features.EmulatedDevice;

namespace QuaviTra.Tests.Devices.Features;

public class DeviceErrorsTests
{
    [Fact]
    public async Task DeviceErrors_AreListedAndQuit()
    {
        // The Sigma 05 emulation holds one historic error (13, info 2) that can be quit.
        await using var device = await OpenAsync("Sigma 05", DeviceFeature.DeviceErrors);

        var error = Assert.Single(await device.GetDeviceErrorsAsync());
        Assert.Equal((ErrorCode.DeviceNotAdjusted, 2, true), (error.Code, (int)error.InfoCode, error.CanBeQuit));
        await error.QuitAsync();
        Assert.Empty(await device.GetDeviceErrorsAsync());
    }
}
