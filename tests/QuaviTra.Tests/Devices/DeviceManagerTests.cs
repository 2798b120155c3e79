/*
 * Exercises the device layer on emulated devices only. EEDeviceManager decides which ports it
 * offers, its emulation port scans and builds devices, and EEDeviceFactory creates single emulated
 * devices from a definition. Each device test initializes DeviceFeature.Basic first and only then
 * asks for further features, live values or settings. The tests follow feature state across init,
 * get and set, check that a second overlapping init is refused, and compare firmware texts through
 * Version, which splits a packed revision number.
 */
using QuaviTra.Downloader.DeviceFirmware;
using QuaviTra.NetStd.Communication.TransmissionLayer;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Ports;

namespace QuaviTra.Tests.Devices;

public class DeviceManagerTests
{
    [Fact]
    public void AvailablePorts_HoldTheEmulationPortOnlyWhenEmulationIsOn()
    {
        using var http = new HttpClient();
        // Declared with using var, the two managers are disposed in reverse order of declaration,
        // and both go before the HttpClient they share.
        using var emulation = new EEDeviceManager(true, http, true);
        using var noEmulation = new EEDeviceManager(false, http);

        Assert.Equal("Emulation", Assert.Single(emulation.AvailablePorts.OfType<IDevicePortEmulation>()).Name);
        Assert.Empty(noEmulation.AvailablePorts.OfType<IDevicePortEmulation>());
        // The HttpClient given to the manager serves an Ethernet port (no address to scan is set).
        Assert.Single(noEmulation.AvailablePorts.OfType<IEthernetPort>());
    }

    [Fact]
    public async Task EmulationScan_CreatesAConfiguredDeviceForEachEmulatedModel()
    {
        using var http = new HttpClient();
        using var manager = new EEDeviceManager(true, http, true);
        var port = manager.AvailablePorts.OfType<IDevicePortEmulation>().Single();
        port.Settings.EmulateTimings = false;

        var devices = await port.StartScanAsync();
        try
        {
            // Assert.Equal compares sequences in order, so the scan must give one device per
            // definition, in the order that DeviceDefinitions() lists them.
            Assert.Equal(EmulationDeviceFactory.DeviceDefinitions().Select(x => x.ModelText), devices.Select(x => x.ModelText));
            Assert.All(devices, d =>
            {
                Assert.Matches(@"^\d{12}$", d.SerialNumber.Value);
                Assert.NotEqual("EEDeviceNoConfig", d.GetType().Name);
            });
        }
        finally
        {
            // The devices are not scoped by await using, so they are disposed here even when an
            // assertion above throws.
            foreach (var device in devices)
                await device.DisposeAsync();
        }
    }

    [Fact]
    public async Task EmulatedModelWithoutConfiguration_BecomesADeviceWithoutConfiguration()
    {
        // An unknown model text gives the product's generic EE31 emulation.
        var definition = EmulationDeviceFactory.GetDevice("no such model", true);
        await using var device = await EEDeviceFactory.CreateEmulationDeviceAsync(definition, false, false);
        await device.InitFeaturesAsync(DeviceFeature.Basic);

        Assert.Equal("EEDeviceNoConfig", device.GetType().Name);
        Assert.Equal(definition.ModelText, device.ModelText);
        Assert.True(device.IsFeatureInitialized(DeviceFeature.Basic));
        // A device without configuration offers no live values, even after Basic is initialized.
        Assert.False(device.IsFeatureAvailable(DeviceFeature.LiveValues));
        // The firmware text shown by the device is compared with the definition's packed revision
        // run through Version, so both sides use the same display format.
        Assert.Equal(Version(definition.Firmware.FWRev), device.FirmwareRev.Rev.Value);
    }

    [Fact]
    public async Task EmulatedDevice_InitializesItsFeaturesAndShowsLiveValues()
    {
        var definition = EmulationDeviceFactory.GetDevice("EE310", true);
        await using var device = await EEDeviceFactory.CreateEmulationDeviceAsync(definition, false, false);

        await device.InitFeaturesAsync(DeviceFeature.Basic);
        // Availability is asked only after Basic is in. Basic itself is left out, and all
        // remaining available features go to a single InitFeaturesAsync call.
        var features = Enum.GetValues<DeviceFeature>().Where(f => f != DeviceFeature.Basic && device.IsFeatureAvailable(f)).ToArray();
        await device.InitFeaturesAsync(features);

        // Passing the feature name as the message names the feature that stayed uninitialized.
        Assert.All(features, f => Assert.True(device.IsFeatureInitialized(f), f.ToString()));
        Assert.Equal("EE310", device.ModelText);
        Assert.Matches(@"^\d{12}$", device.SerialNumber.Value);
        Assert.Equal(Version(definition.Firmware.FWRev), device.FirmwareRev.Rev.Value);
        // The measurement timer reads the live values every 750 ms.
        for (var i = 0; i < 40 && !device.MeasurementValues.Any(x => !double.IsNaN(x.CurrentValue)); i++)
            await Task.Delay(100);
        // The loop above waits at most 40 × 100 ms = 4 s, a little over five 750 ms cycles. It
        // stops as soon as one value is no longer NaN, which the test treats as not yet read.
        Assert.Contains(device.MeasurementValues, x => !double.IsNaN(x.CurrentValue));
    }

    [Fact]
    public async Task EmulatedDeviceWithFieldIndexMapping_ShowsEveryLiveValue()
    {
        // Without a list of enabled values the device (EE371) is asked for every field index of its mapping at once.
        await using var device = await EEDeviceFactory.CreateEmulationDeviceAsync(EmulationDeviceFactory.GetDevice("3710", true), false, false);
        await device.InitFeaturesAsync(DeviceFeature.Basic);

        // Unlike the previous test's wait, this loop keeps running while any value is still NaN.
        // It ends once every value is read, or after 4 s.
        for (var i = 0; i < 40 && device.MeasurementValues.Any(x => double.IsNaN(x.CurrentValue)); i++)
            await Task.Delay(100);
        // This check is needed because Assert.All passes on an empty list.
        Assert.NotEmpty(device.MeasurementValues);
        Assert.All(device.MeasurementValues, x => Assert.False(double.IsNaN(x.CurrentValue), x.DataPoint.Measurand.ToString()));
    }

    [Fact]
    public async Task Feature_ThrowsBeforeItIsInitialized_AndIsInvalidatedAfterASet()
    {
        var definition = EmulationDeviceFactory.GetDevice("EE310", true);
        await using var device = await EEDeviceFactory.CreateEmulationDeviceAsync(definition, false, false);
        await device.InitFeaturesAsync(DeviceFeature.Basic);

        // Before WorkingPressure is initialized, the get must fail; any exception type is
        // accepted.
        await Assert.ThrowsAnyAsync<Exception>(() => device.GetWorkingPressureAsync());
        await device.InitFeaturesAsync(DeviceFeature.WorkingPressure);
        var workingPressure = await device.GetWorkingPressureAsync();
        workingPressure.Pressure.Value = 1234;
        await device.SetWorkingPressureAsync(workingPressure);

        // After the set, the feature counts as not initialized, so a later get would need a new
        // InitFeaturesAsync.
        Assert.False(device.IsFeatureInitialized(DeviceFeature.WorkingPressure));
    }

    [Fact]
    public async Task SecondInitWhileTheFirstRuns_IsRefused()
    {
        await using var device = await EEDeviceFactory.CreateEmulationDeviceAsync(EmulationDeviceFactory.GetDevice("EE310", true), false, false);
        await device.InitFeaturesAsync(DeviceFeature.Basic);

        // Started without await, so the second call begins while the first is still running.
        var first = device.InitFeaturesAsync(DeviceFeature.AnalogOutputs);
        var second = device.InitFeaturesAsync(DeviceFeature.AnalogOutputs);
        // The second call must fail, while the first still completes and initializes the feature.
        await Assert.ThrowsAnyAsync<Exception>(() => second);
        await first;
        Assert.True(device.IsFeatureInitialized(DeviceFeature.AnalogOutputs));
    }

    /// <summary>
    /// Splits a packed revision into major, minor and revision by thousands; for example, 1002003
    /// gives 1, 2 and 3.
    /// </summary>
    private static string Version(uint fwRev)
        => VersionFormat.FormatFirmwareVersionForDisplay(fwRev / 1000000, fwRev / 1000 % 1000, fwRev % 1000);
}
