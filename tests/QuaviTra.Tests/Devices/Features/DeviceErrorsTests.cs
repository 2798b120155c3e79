using System.Globalization;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using static QuaviTra.Tests.Devices.Features.EmulatedDevice;

namespace QuaviTra.Tests.Devices.Features;

public class DeviceErrorsTests
{
    [Fact]
    public async Task DeviceErrors_AreListedInTheUiLanguageAndQuit()
    {
        // The Sigma 05 emulation holds one historic error (13, info 2) that can be quit.
        await using var device = await OpenAsync("Sigma 05", DeviceFeature.DeviceErrors);

        var error = Assert.Single(await device.GetDeviceErrorsAsync());
        Assert.Equal((ErrorCode.DeviceNotAdjusted, 2, true), (error.Code, (int)error.InfoCode, error.CanBeQuit));
        // The client lists the errors by Description, which reads AppResources in the UI culture the DE button sets.
        var culture = CultureInfo.CurrentUICulture;
        try
        {
            CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("en-US");
            Assert.Equal("Device not adjusted (13.2)", error.Description);
            CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("de-DE");
            Assert.Equal("Gerät nicht justiert (13.2)", error.Description);
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
        }
        await error.QuitAsync();
        Assert.Empty(await device.GetDeviceErrorsAsync());
    }
}
