/*
 * Exercises configuration features of emulated devices by changing a setting, writing it and
 * reading it back. Each test opens a model through EmulatedDevice.OpenAsync with the feature it
 * needs, changes the objects the getter returned and passes them to the matching setter. Where a
 * test calls InitFeaturesAsync again before reading, the compared values come from a fresh
 * initialisation of that feature rather than from the objects already in hand.
 */
using System.IO.Ports;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.Features;
using static QuaviTra.Tests.Devices.Features.EmulatedDevice;

namespace QuaviTra.Tests.Devices.Features;

public class DisplayAndInterfaceTests
{
    [Fact]
    public async Task DisplaySettings_AreWrittenAndReadBack()
    {
        await using var device = await OpenAsync("AVS701", DeviceFeature.DisplayLines);
        var (settings, lines) = await device.GetDisplaySettingsAsync();
        var first = lines.First();
        var third = lines.ElementAt(2);
        // Picks any data point whose measurand differs from the current one, so the assertion
        // below can pass only if the write took effect; First throws if the line offers no other
        // measurand.
        first.SelectedDataPoint = first.AvailableDataPoints.First(x => x.Measurand != first.SelectedDataPoint.Measurand);
        third.Enabled = true;
        // ElementAt(2) needs at least three lines; the third is enabled and given the last offered
        // data point, which the read-back compares by measurand.
        third.SelectedDataPoint = third.AvailableDataPoints.Last();
        settings.ContrastPct = 30;
        settings.Backlight = !settings.Backlight;
        await device.SetDisplaySettingsAsync(settings, lines);

        var (readSettings, readLines) = await device.GetDisplaySettingsAsync();
        // The byte? cast makes the tuple types match the nullable ContrastPct; Backlight is
        // compared against the toggled value still held in settings.
        Assert.Equal(((byte?)30, settings.Backlight), (readSettings.ContrastPct, readSettings.Backlight));
        Assert.Equal(first.SelectedDataPoint.Measurand, readLines.First().SelectedDataPoint.Measurand);
        Assert.True(readLines.ElementAt(2).Enabled);
        Assert.Equal(third.SelectedDataPoint.Measurand, readLines.ElementAt(2).SelectedDataPoint.Measurand);
    }

    [Fact]
    public async Task DisplayOfHumidityTransmitter_OffersTheModesOfItsApplication()
    {
        // The emulation reports application id 1, which the EE610 family calls Measure.
        await using var device = await OpenAsync("EE610D", DeviceFeature.DisplayLines);
        var (settings, _) = await device.GetDisplaySettingsAsync();
        // A non-empty list shows that the reported application id was mapped to a set of display
        // modes.
        Assert.NotEmpty(settings.AvailableModes);
    }

    [Fact]
    public async Task CommunicationMode_IsSwitched()
    {
        await using var device = await OpenAsync("EE872OM", DeviceFeature.CommunicationMode);
        var mode = await device.GetCommunicationModeAsync();
        // Any mode other than the selected one will do; First throws if the device offers only its
        // current mode.
        var other = mode.AvailableModes.First(x => x != mode.SelectedMode);
        mode.SelectedMode = other;
        await device.SetCommunicationModeAsync(mode);

        // Re-initialising reloads the mode from the device, so the getter below reflects what was
        // written and not the local object.
        await device.InitFeaturesAsync(DeviceFeature.CommunicationMode);
        Assert.Equal(other, (await device.GetCommunicationModeAsync()).SelectedMode);
    }

    [Fact]
    public async Task InterfaceSettings_AddressAndPortSettingsAreWritten()
    {
        await using var device = await OpenAsync("EE310", DeviceFeature.CustomerInterfaceSettings);
        var settings = device.GetCustomerInterfaceSettings();
        // Moves the address up by one; the ushort cast truncates, so an address of 65535 would
        // become 0.
        var address = (ushort)(settings.BusAddress + 1);
        settings.BusAddress = address;
        // Uses the Value of the last AvailableBaud entry, which the assertion below expects back
        // unchanged together with even parity.
        settings.ComPortSettings.Baudrate = settings.AvailableBaud.Last().Value;
        settings.ComPortSettings.Parity = Parity.Even;
        await device.SetCustomerInterfaceSettingsAsync(settings);

        // The device answers at its new address.
        await device.InitFeaturesAsync(DeviceFeature.CustomerInterfaceSettings);
        var read = device.GetCustomerInterfaceSettings();
        Assert.Equal(address, read.BusAddress);
        Assert.Equal((settings.AvailableBaud.Last().Value, Parity.Even), (read.ComPortSettings.Baudrate, read.ComPortSettings.Parity));
    }

    [Fact]
    public async Task CustomModbusMap_IsWrittenAndReadBack()
    {
        await using var device = await OpenAsync("MOP301", DeviceFeature.CustomModbusMap);
        var map = await device.GetCustomModbusMapAsync();
        // Single throws unless exactly one available entry has each measurand, so the map must
        // offer RH and T once each.
        var humidity = map.AvailableEntries.Single(x => x.Measurand == MVCode.RH);
        var temperature = map.AvailableEntries.Single(x => x.Measurand == MVCode.T);
        humidity.SelectedDataType = ModbusRegisterDataType.Float;
        temperature.SelectedDataType = ModbusRegisterDataType.Integer;
        // Clearing before adding puts humidity at index 0 and temperature at index 1, the
        // positions the read-back checks.
        map.ConfiguredEntries.Clear();
        map.ConfiguredEntries.Add(humidity);
        map.ConfiguredEntries.Add(temperature);
        await device.SetCustomModbusMapAsync(map);

        await device.InitFeaturesAsync(DeviceFeature.CustomModbusMap);
        var read = (await device.GetCustomModbusMapAsync()).ConfiguredEntries;
        // The map comes back padded to MaxEntries, and every slot after the two written ones must
        // report MVCode.NA.
        Assert.Equal(map.MaxEntries, read.Count);
        Assert.Equal((MVCode.RH, ModbusRegisterDataType.Float), (read[0].Measurand, read[0].SelectedDataType));
        Assert.Equal((MVCode.T, ModbusRegisterDataType.Integer), (read[1].Measurand, read[1].SelectedDataType));
        Assert.All(read.Skip(2), x => Assert.Equal(MVCode.NA, x.Measurand));
    }
}
