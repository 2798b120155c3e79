using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.TransmissionLayer;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using static QuaviTra.Tests.Devices.Features.EmulatedDevice;

namespace QuaviTra.Tests.Devices.Features;

public class LiveValuesTests
{
    // Polls the live values (measurement cycle 750 ms) until a pair of °C and °F satisfies the condition.
    private static async Task<(IMeasurementValue C, IMeasurementValue F)> WaitAsync(IEEDevice device, Func<double, double, bool> until)
    {
        for (var i = 0; i < 100; i++)
        {
            var c = device.MeasurementValues.Single(x => x.DataPoint.Measurand == MVCode.T);
            var f = device.MeasurementValues.Single(x => x.DataPoint.Measurand == MVCode.T_US);
            if (Math.Abs(c.CurrentValue * 1.8 + 32 - f.CurrentValue) < 0.05 && until(c.CurrentValue, f.CurrentValue))
                return (c, f);
            await Task.Delay(50);
        }
        throw new TimeoutException();
    }

    [Fact]
    public async Task LiveValues_ArriveCyclically_InSiAndUsUnits_WithMinMaxAndAverage()
    {
        // As the client's picker: the definition by its name, then Basic, then the screens' features.
        var definition = EmulationDeviceFactory.DeviceDefinitions(true, false).Single(d => d.DeviceName == "WS11X");
        await using var device = await EEDeviceFactory.CreateEmulationDeviceAsync(definition, false, false);
        device.UnitSystem = SIUSUnit.SI;
        await device.InitFeaturesAsync(DeviceFeature.Basic);
        await device.InitFeaturesAsync([DeviceFeature.LiveValues, DeviceFeature.AnalogOutputs]);

        // The device measures in °C (the emulated raw value is about 50); °F is derived in the same cycle.
        // The emulation moves a value by 2 % on each read, so two cycles give a minimum below the maximum.
        var (c, f) = await WaitAsync(device, (c, f) => f > 90);
        await WaitAsync(device, (_, _) => c.MinValue < c.MaxValue);
        Assert.InRange(c.AvgValue, c.MinValue, c.MaxValue);
        Assert.InRange(f.AvgValue, f.MinValue, f.MaxValue);

        // The unit system follows the analog outputs (shared by both): with °F selected the device is asked in US units.
        var outputs = await device.GetAnalogOutputsAsync();
        foreach (var output in outputs)
            output.SelectedDataPoint = output.AvailableDataPoints.Single(x => x.Measurand == MVCode.T_US);
        await device.SetAnalogOutputsAsync(outputs);

        // Now the raw value is °F and °C is derived from it.
        await WaitAsync(device, (c, f) => f < 90 && c < 25);
    }

    [Theory]
    [InlineData("Sigma 05")] // the values of its probe, found on the probe bus of its hardware list
    [InlineData("3540")] // read by the field indexes of its 0x67 table
    public async Task LiveValues_OfAProbeAndOfMappedFieldIndexes_AreNumbers(string model)
    {
        await using var device = await OpenAsync(model, DeviceFeature.LiveValues);

        for (var i = 0; i < 40 && device.MeasurementValues.Any(x => double.IsNaN(x.CurrentValue)); i++)
            await Task.Delay(100);
        Assert.NotEmpty(device.MeasurementValues);
        Assert.All(device.MeasurementValues, x => Assert.False(double.IsNaN(x.CurrentValue), x.DataPoint.Measurand.ToString()));
    }
}
