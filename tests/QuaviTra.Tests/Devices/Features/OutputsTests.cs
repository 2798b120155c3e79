/*
 * Checks that analog and relay output settings of an emulated EE310 and the output simulation of
 * an HTS801 survive a write and a fresh read. The analog and relay tests read back by calling the
 * getter again without InitFeaturesAsync, while the simulation test re-initialises its feature and
 * fetches a new simulation object.
 */
using QuaviTra.NetStd.Devices.Features;
using static QuaviTra.Tests.Devices.Features.EmulatedDevice;

namespace QuaviTra.Tests.Devices.Features;

public class OutputsTests
{
    [Fact]
    public async Task AnalogOutput_IsChangedWrittenAndReadBack()
    {
        await using var device = await OpenAsync("EE310", DeviceFeature.AnalogOutputs);
        var outputs = await device.GetAnalogOutputsAsync();
        var output = outputs.First();
        // Chooses the mode the output is not in, so the read-back can pass only if the write took
        // effect.
        var mode = output.Mode == AnalogOutputMode.Current ? AnalogOutputMode.Voltage : AnalogOutputMode.Current;
        output.Mode = mode;
        output.SelectedDataPoint = output.AvailableDataPoints.Last();
        (output.MeasurementRangeMin, output.MeasurementRangeMax) = (-20, 80);
        (output.AnalogOutMin, output.AnalogOutMax) = (2, 8);
        await device.SetAnalogOutputsAsync(outputs);

        var read = (await device.GetAnalogOutputsAsync()).First();
        Assert.Equal(mode, read.Mode);
        Assert.Equal(output.SelectedDataPoint.Measurand, read.SelectedDataPoint.Measurand);
        Assert.Equal((-20f, 80f, 2f, 8f), (read.MeasurementRangeMin, read.MeasurementRangeMax, read.AnalogOutMin, read.AnalogOutMax));
    }

    [Fact]
    public async Task RelayOutputs_KeepNormalStateAndWindowWhenWritten()
    {
        await using var device = await OpenAsync("EE310", DeviceFeature.RelayOutputs);
        var relays = await device.GetRelayOutputsAsync();
        // Single requires exactly one relay in Hysteresis mode and exactly one in Window mode.
        var single = relays.Single(r => r.Mode == RelayOutputMode.Hysteresis);
        var window = relays.Single(r => r.Mode == RelayOutputMode.Window);
        // Every relay, not only the two changed ones, gets its first data point before the whole
        // list is written.
        foreach (var relay in relays)
            relay.SelectedDataPoint = relay.AvailableDataPoints.First();
        single.NormalState = single.NormalState == RelayOutputNormalState.NormallyOpen
            ? RelayOutputNormalState.NormallyClosed : RelayOutputNormalState.NormallyOpen;
        (single.SwitchPoint1, single.Hysteresis1) = (30, 2);
        (window.SwitchPoint1, window.Hysteresis1, window.SwitchPoint2, window.Hysteresis2) = (10, 1, 40, 3);
        await device.SetRelayOutputsAsync(relays);

        var read = await device.GetRelayOutputsAsync();
        // Relays are matched by PortId rather than position, so the order of the returned list
        // does not affect the checks.
        var readSingle = read.Single(r => r.PortId == single.PortId);
        var readWindow = read.Single(r => r.PortId == window.PortId);
        Assert.Equal(single.NormalState, readSingle.NormalState);
        Assert.Equal((RelayOutputMode.Hysteresis, 30f, 2f), (readSingle.Mode, readSingle.SwitchPoint1, readSingle.Hysteresis1));
        Assert.Equal(window.NormalState, readWindow.NormalState);
        Assert.Equal((RelayOutputMode.Window, 10f, 1f, 40f, 3f),
            (readWindow.Mode, readWindow.SwitchPoint1, readWindow.Hysteresis1, readWindow.SwitchPoint2, readWindow.Hysteresis2));
        Assert.Equal(single.SelectedDataPoint.Measurand, readSingle.SelectedDataPoint.Measurand);
    }

    [Fact]
    public async Task OutputSimulation_StartsWithOverridesAndStops()
    {
        await using var device = await OpenAsync("HTS801", DeviceFeature.OutputSimulation);
        var simulation = await device.GetOutputSimulationAsync();
        foreach (var measurand in simulation.MeasurandOverrides)
            measurand.Value = 12.5f;
        // The duration is in seconds, as GetCurrentDurationSecAsync reports 60 right after the
        // start.
        await simulation.StartAsync(60, simulation.MeasurandOverrides);
        Assert.Equal(60, await simulation.GetCurrentDurationSecAsync());

        // Reloading the feature and fetching a new object shows the overrides are read from the
        // device while the simulation runs.
        await device.InitFeaturesAsync(DeviceFeature.OutputSimulation);
        simulation = await device.GetOutputSimulationAsync();
        Assert.All(simulation.MeasurandOverrides, m => Assert.Equal(12.5f, m.Value));
        await simulation.StopAsync();
        // After StopAsync the remaining duration reads as zero.
        Assert.Equal(0, await simulation.GetCurrentDurationSecAsync());
    }
}
