/*
 * Writes measurement-related settings to several emulated models and checks them after reading
 * back. Each test opens the model with the feature, gets the settings, changes them within the
 * limits the device reports, sets them, calls InitFeaturesAsync for that feature to reload from
 * the device and compares. Tests that need two models use separate await using blocks, so each
 * emulation is disposed before the next one opens.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.Features;
using static QuaviTra.Tests.Devices.Features.EmulatedDevice;

namespace QuaviTra.Tests.Devices.Features;

public class MeasurementSettingsTests
{
    [Fact]
    public async Task MeasurementIntervalAndAveraging_AreWrittenAndReadBack()
    {
        await using (var device = await OpenAsync("EE872OM", DeviceFeature.MeasurementInterval))
        {
            var intervals = await device.GetMeasurementIntervalsAsync();
            // Single throws unless the EE872OM reports exactly one interval.
            var interval = intervals.Single();
            // Lower + 5 stays inside ValueLimit as long as the range is at least five wide.
            interval.Value = interval.ValueLimit.Lower + 5;
            await device.SetMeasurementIntervalsAsync(intervals);
            await device.InitFeaturesAsync(DeviceFeature.MeasurementInterval);
            Assert.Equal(interval.Value, (await device.GetMeasurementIntervalsAsync()).Single().Value);
        }

        await using (var device = await OpenAsync("EE680", DeviceFeature.Averaging))
        {
            var averaging = await device.GetMeasurementAveragingAsync();
            // Steps Nr up by one and wraps to the lower limit at the upper one, so the new value
            // differs and stays in range; with limits 1..10, Nr 10 becomes 1 and Nr 4 becomes 5.
            var nr = averaging.Nr == averaging.NrLimit.Upper ? averaging.NrLimit.Lower : averaging.Nr + 1;
            averaging.Nr = nr;
            await device.SetMeasurementAveragingAsync(averaging);
            await device.InitFeaturesAsync(DeviceFeature.Averaging);
            Assert.Equal(nr, (await device.GetMeasurementAveragingAsync()).Nr);
        }
    }

    [Fact]
    public async Task HeatingModes_AreSwitched()
    {
        await using var device = await OpenAsync("EE260", DeviceFeature.HeatingModeSettings);
        var modes = await device.GetHeatingModesAsync();
        // The expected switches are captured before flipping, because the loop changes the same
        // objects the getter returned.
        var expected = modes.Select(x => !x.Switch).ToArray();
        foreach (var mode in modes)
            mode.Switch = !mode.Switch;
        await device.SetHeatingModesAsync(modes);

        await device.InitFeaturesAsync(DeviceFeature.HeatingModeSettings);
        Assert.Equal(expected, (await device.GetHeatingModesAsync()).Select(x => x.Switch));
    }

    [Fact]
    public async Task WorkingPressureInAnotherUnitAndPressureCompensation_AreWritten()
    {
        await using (var device = await OpenAsync("EE310", DeviceFeature.WorkingPressure))
        {
            var pressure = await device.GetWorkingPressureAsync();
            // The unit is set before the value, so 1.2 is taken as bar rather than in the previous
            // unit.
            pressure.Pressure.SelectedUnit = MVCode.BAR;
            pressure.Pressure.Value = 1.2f;
            await device.SetWorkingPressureAsync(pressure);
            await device.InitFeaturesAsync(DeviceFeature.WorkingPressure);
            // The device value (hPa) is shown again in the selected unit.
            var read = (await device.GetWorkingPressureAsync()).Pressure;
            Assert.Equal(MVCode.BAR, read.SelectedUnit);
            Assert.Equal(1.2f, read.Value, 0.0001f);
            // Switching SelectedUnit converts the shown Value: 1.2 bar reads as 1200 hPa, checked
            // with a tolerance of 0.01.
            read.SelectedUnit = MVCode.HPA;
            Assert.Equal(1200f, read.Value, 0.01f);
        }

        await using (var device = await OpenAsync("EE872OM", DeviceFeature.PressureCompensation))
        {
            var compensation = await device.GetPressureCompensationAsync();
            // Toggling guarantees a change whichever state the device starts in.
            var enabled = !compensation.Enabled;
            compensation.Enabled = enabled;
            await device.SetPressureCompensationAsync(compensation);
            await device.InitFeaturesAsync(DeviceFeature.PressureCompensation);
            Assert.Equal(enabled, (await device.GetPressureCompensationAsync()).Enabled);
        }
    }

    [Fact]
    public async Task WaterContentParams_AreWrittenAndReadBack()
    {
        await using var device = await OpenAsync("EE360", DeviceFeature.WaterContentParams);
        var parameters = await device.GetWaterContentParamsAsync();
        (parameters.A, parameters.B) = (1.5f, -2.5f);
        await device.SetWaterContentParamsAsync(parameters);

        await device.InitFeaturesAsync(DeviceFeature.WaterContentParams);
        var read = await device.GetWaterContentParamsAsync();
        // Tuple equality compares the floats exactly, which works because 1.5 and -2.5 are exact
        // in binary.
        Assert.Equal((1.5f, -2.5f), (read.A, read.B));
    }

    [Theory]
    [InlineData("EE360")]
    [InlineData("3002")]
    public async Task WaterContentParams_RefusedOilDescriptionFailsTheWrite(string model)
    {
        await using var device = await OpenAsync(model, DeviceFeature.WaterContentParams);
        var parameters = await device.GetWaterContentParamsAsync();
        // One character more than OilDescriptionMaxLength; any exception from the setter satisfies
        // the test, for both models in the data.
        parameters.OilDescription = new string('x', parameters.OilDescriptionMaxLength + 1);
        await Assert.ThrowsAnyAsync<Exception>(() => device.SetWaterContentParamsAsync(parameters));
    }

    [Fact]
    public async Task CondensationGuardAndAutomaticRecovery_AreWrittenAndReadBack()
    {
        await using var device = await OpenAsync("HTS401A-Caesar", DeviceFeature.CondensationGuard, DeviceFeature.ARC);
        var guard = await device.GetCondensationGuardParameterAsync();
        guard.Enabled = !guard.Enabled;
        // Set-point and interval are placed a fixed step above their lower limits so they stay at
        // or above what the device accepts.
        guard.SetPointRH = guard.SetPointLimit.Lower + 1;
        guard.Interval = guard.IntervalLimit.Lower + TimeSpan.FromMinutes(1);
        await device.SetCondensationGuardParameterAsync(guard);
        var arc = await device.GetARCParameterAsync();
        arc.Interval = arc.IntervalLimit.Lower + TimeSpan.FromHours(1);
        arc.BakeOutHoldTime = arc.BakeOutHoldTimeLimit.Lower + TimeSpan.FromSeconds(30);
        arc.FreezeTime = arc.FreezeTimeLimit.Lower + TimeSpan.FromSeconds(20);
        arc.TriggerAtPowerOn = !arc.TriggerAtPowerOn;
        await device.SetARCParameterAsync(arc);

        // Both features are reloaded in one call before either is read back.
        await device.InitFeaturesAsync(DeviceFeature.CondensationGuard, DeviceFeature.ARC);
        var readGuard = await device.GetCondensationGuardParameterAsync();
        Assert.Equal((guard.Enabled, guard.SetPointRH, guard.Interval), (readGuard.Enabled, readGuard.SetPointRH, readGuard.Interval));
        var readArc = await device.GetARCParameterAsync();
        Assert.Equal((arc.Interval, arc.BakeOutHoldTime, arc.FreezeTime, arc.TriggerAtPowerOn),
            (readArc.Interval, readArc.BakeOutHoldTime, readArc.FreezeTime, readArc.TriggerAtPowerOn));
    }

    [Fact]
    public async Task SensingElementExchangeCounter_IsReset()
    {
        await using var device = await OpenAsync("HTS401D-Dirk", DeviceFeature.SensingElementExchangeCounter);
        var counter = await device.GetSensingElementExchangeCounterAsync();
        // ResetToCounter is set two above the current count; after the write and reload the
        // device's Counter must equal it.
        counter.ResetToCounter = counter.Counter + 2;
        await device.SetSensingElementExchangeCounterAsync(counter);

        await device.InitFeaturesAsync(DeviceFeature.SensingElementExchangeCounter);
        Assert.Equal(counter.ResetToCounter, (await device.GetSensingElementExchangeCounterAsync()).Counter);
    }
}
