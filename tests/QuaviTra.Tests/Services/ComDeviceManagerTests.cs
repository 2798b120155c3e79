/*
 * Tests ComDeviceManager with emulation only. Scanning the single emulated port must report
 * exactly the emulated devices at the chosen bus address. Feature handling must tell required
 * features the device has apart from an optional one it lacks, then initialize only what is there.
 */
using QuaviTra.DeviceConfigurator.Services;
using QuaviTra.DeviceConfigurator.Services.Extensions;
using QuaviTra.NetStd.Communication.TransmissionLayer;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Ports;

namespace QuaviTra.Tests.Services
{
    public class ComDeviceManagerTests
    {
        private static ComDeviceManager EmulationOnlyManager() => new(new EEDeviceManager(true, new HttpClient(), true));

        [Fact]
        public async Task ScanPortAsync_RaisesDeviceFoundForTheEmulatedDevicesOfThePort()
        {
            var manager = EmulationOnlyManager();
            // Single fails unless exactly one emulation port is offered.
            var port = manager.AvailablePorts.OfType<IDevicePortEmulation>().Single();
            port.Settings.EmulateTimings = false;
            port.BusAddressToScan = 47;
            var found = new List<ComDeviceEventArgs>();
            manager.DeviceFound += (_, e) => found.Add(e);

            await manager.ScanPortAsync(port);

            // The expected devices are the emulation definitions with bus address 47, in
            // definition order, and the events must match them exactly.
            var expected = EmulationDeviceFactory.DeviceDefinitions().Where(d => d.BusAddr == 47).Select(d => d.ModelText);
            Assert.Equal(expected, found.Select(e => e.IEEDevice.ModelText));
            // Each event must carry the very port instance that was scanned.
            Assert.All(found, e => Assert.Same(port, e.Port));
        }

        [Fact]
        public async Task InitDeviceFeaturesAsync_MakesTheFeaturesOfAScreenAvailable()
        {
            var manager = EmulationOnlyManager();
            var device = await EEDeviceFactory.CreateEmulationDeviceAsync(EmulationDeviceFactory.GetDevice("HTS801", false), false, false);
            // A screen needing ARC and low humidity operation, with condensation guard (not on an HTS801) optional.
            DeviceFeature[] required = [DeviceFeature.ARC, DeviceFeature.LowHumidityOperation];
            DeviceFeature[] withOptional = [.. required, DeviceFeature.CondensationGuard];

            await manager.InitializeDeviceAsync(device);

            // Initializing the device sets up the basic feature.
            Assert.True(device.IsFeatureInitialized(DeviceFeature.Basic));
            Assert.True(manager.AllFeaturesAvailable(device, required));
            // Condensation guard is missing, so the all-features check fails while the any-feature
            // check succeeds.
            Assert.False(manager.AllFeaturesAvailable(device, withOptional));
            Assert.True(manager.AnyFeatureAvailable(device, withOptional));
            // Returns true because features remain to initialize. The list holds only the required
            // ones, in order, without the unavailable optional one.
            Assert.True(manager.TryGetFeaturesToInitialize(device, withOptional, out var toInitialize));
            Assert.Equal(required, toInitialize);

            // Each feature is initialized with its own default data.
            await manager.InitDeviceFeaturesAsync(device, toInitialize.Select(f => f.DefaultInitData()).ToList());

            Assert.All(required, f => Assert.True(device.IsFeatureInitialized(f)));
            // Once everything is initialized nothing is left, so the call returns false with an
            // empty list.
            Assert.False(manager.TryGetFeaturesToInitialize(device, withOptional, out var left));
            Assert.Empty(left);
        }
    }
}
