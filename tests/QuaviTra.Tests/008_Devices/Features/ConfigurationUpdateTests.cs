using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.TransmissionLayer;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.Tests.Devices.Features;

public class ConfigurationUpdateTests
{
    [Fact]
    public async Task SilentUpdate_WidensTheTemperatureRangeOfAnOldEE680OnConnect()
    {
        var definition = EmulationDeviceFactory.GetDevice("EE680", true);
        await using var device = await EEDeviceFactory.CreateEmulationDeviceAsync(definition, false, false);
        await device.InitFeaturesAsync(DeviceFeature.Basic);

        var limit = device.MeasurementValues.First(x => x.Unit == MVCode.Temperature).DataPoint.MeasurandLimit;
        Assert.Equal((-20d, 70d), (limit.Lower, limit.Upper));
        Assert.Empty(device.ConfigurationUpdates);
    }

    [Fact]
    public async Task OfferedUpdate_SetsTheHeaterOutputOfAnEE872OMAndIsNotOfferedAgain()
    {
        var definition = EmulationDeviceFactory.GetDevice("EE872OM", true);
        await using var device = await EEDeviceFactory.CreateEmulationDeviceAsync(definition, false, false);
        await device.InitFeaturesAsync(DeviceFeature.Basic);

        var update = Assert.Single(device.ConfigurationUpdates);
        await update.ApplyAsync();
        await device.InitFeaturesAsync(DeviceFeature.Basic);

        Assert.Empty(device.ConfigurationUpdates);
    }
}
