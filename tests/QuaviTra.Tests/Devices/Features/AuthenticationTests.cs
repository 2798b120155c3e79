/*
 * Checks access control on emulated devices. One test covers an admin password that is verified
 * and can be changed; the other covers a feature hidden until a role is granted. Each test opens
 * its own device, so a changed password does not carry over.
 */
using QuaviTra.NetStd.Devices.Authentication;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using static QuaviTra.Tests.Devices.Features.EmulatedDevice;

namespace QuaviTra.Tests.Devices.Features;

public class AuthenticationTests
{
    [Fact]
    public async Task DevicePassword_IsCheckedAndChanged()
    {
        await using var device = await OpenAsync("Sigma 05");

        // The emulated Sigma 05 accepts 1234 as its admin password, and a wrong one makes
        // AuthenticateAsync throw.
        await device.AuthenticateAsync(AuthLevel.Admin, "1234");
        await Assert.ThrowsAnyAsync<Exception>(() => device.AuthenticateAsync(AuthLevel.Admin, "9999"));

        // After the change, the new password works and the old one is refused.
        await device.ChangeAuthAsync(AuthLevel.Admin, "1234", "4321");
        await device.AuthenticateAsync(AuthLevel.Admin, "4321");
        await Assert.ThrowsAnyAsync<Exception>(() => device.AuthenticateAsync(AuthLevel.Admin, "1234"));
    }

    [Fact]
    public async Task ProtectedFeature_IsRefusedUntilTheRoleIsGranted()
    {
        // HTP501 shows its sensing element settings to E+E users only.
        await using var device = await OpenAsync("HTP501");
        Assert.False(device.IsFeatureAvailable(DeviceFeature.SensingElement));

        // Authenticate is called without await, and availability changes right after it, so
        // SensingElement can then be initialized and read.
        device.Authenticate([PCS10Role.EEUser]);
        Assert.True(device.IsFeatureAvailable(DeviceFeature.SensingElement));
        await device.InitFeaturesAsync(DeviceFeature.SensingElement);
        Assert.NotNull(await device.GetSensingElementSettingsAsync());
    }
}
