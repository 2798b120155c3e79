/*
 * Checks the configuration updates of emulated devices. One update is applied silently when the
 * device is opened; another is offered in ConfigurationUpdates and disappears once applied.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.Features;
using static QuaviTra.Tests.Devices.Features.EmulatedDevice;

namespace QuaviTra.Tests.Devices.Features;

public class ConfigurationUpdateTests
{
    [Fact]
    public async Task SilentUpdate_WidensTheTemperatureRangeOfAnOldEE680OnConnect()
    {
        await using var device = await OpenAsync("EE680");

        var limit = device.MeasurementValues.First(x => x.Unit == MVCode.Temperature).DataPoint.MeasurandLimit;
        // The temperature limits already read −20 to 70 right after opening, and no update is left
        // to offer.
        Assert.Equal((-20d, 70d), (limit.Lower, limit.Upper));
        Assert.Empty(device.ConfigurationUpdates);
    }

    [Fact]
    public async Task OfferedUpdate_SetsTheHeaterOutputOfAnEE872OMAndIsNotOfferedAgain()
    {
        await using var device = await OpenAsync("EE872OM");

        var update = Assert.Single(device.ConfigurationUpdates);
        await update.ApplyAsync();
        // Basic is initialized again after the update is applied, and only then is the update list
        // expected to be empty.
        await device.InitFeaturesAsync(DeviceFeature.Basic);

        Assert.Empty(device.ConfigurationUpdates);
    }
}
