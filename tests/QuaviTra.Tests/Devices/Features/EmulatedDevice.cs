using QuaviTra.NetStd.Communication.TransmissionLayer;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.Tests.Devices.Features;

internal static class EmulatedDevice
{
    // As the client opens a device: the emulation of the model, Basic, then the screen's features, which the device must offer.
    public static async Task<IEEDevice> OpenAsync(string model, params DeviceFeature[] features)
    {
        var device = await EEDeviceFactory.CreateEmulationDeviceAsync(EmulationDeviceFactory.GetDevice(model, true), false, false);
        await device.InitFeaturesAsync(DeviceFeature.Basic);
        Assert.All(features, f => Assert.True(device.IsFeatureAvailable(f), f.ToString()));
        await device.InitFeaturesAsync(features);
        return device;
    }
}
