using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Features.MultiPointCalibration;
using static QuaviTra.Tests.Devices.Features.EmulatedDevice;

namespace QuaviTra.Tests.Devices.Features;

public class AdjustmentTests
{
    // As the adjustment screens: start, then one call per point; the result is read back from the device.
    private static async Task<ICalibrationData> AdjustAsync(IEEDevice device, MVClass measurand, params (double Reference, CalibrationPointType Type)[] points)
    {
        ICalibrationData Find() => device.CustomerCalibration.Single(x => x.DataPoint.Measurand.GetClass() == measurand);
        var calibration = Find();
        await device.CustomerCalibrationInitAsync(CalibrationType.Adjustment, calibration);
        for (var i = 0; i < points.Length; i++)
            Assert.True((await device.CustomerCalibrationSetPointAsync(CalibrationType.Adjustment, calibration, points[i].Reference, i + 1, points[i].Type)).Ok);
        await device.InitFeaturesAsync([DeviceFeature.CustomerCalibration]);
        return Find();
    }

    [Fact]
    public async Task OneAndTwoPointAdjustment_AreWrittenAndReadBack_AndResetByTheFactorySettings()
    {
        await using var device = await OpenAsync("EE310", DeviceFeature.CustomerCalibration, DeviceFeature.FactorySettings);
        // The emulated EE310 measures temperature and humidity; the customer adjusts both.
        Assert.All(device.CustomerCalibration, x => Assert.Equal((0, 1), (x.Offset, x.Gain)));
        Assert.All(device.CustomerCalibration, c => Assert.Contains(device.GetMeasurementValuesForCalibration(DeviceFeature.CustomerCalibration), x => x.DataPoint.Measurand == c.DataPoint.Measurand));

        // One point (about 20 °C measured): the line moves so that the point shows the reference.
        var onePoint = await AdjustAsync(device, MVClass.Temperature, (25, CalibrationPointType.Lower));
        Assert.Equal(1, onePoint.Gain);
        Assert.Equal(25, onePoint.LowerPt * onePoint.Gain + onePoint.Offset, 0.001);
        Assert.Equal(DateTime.Today, onePoint.Timestamp);
        Assert.Contains(await device.GetCalibrationInfoAsync(), x => x.Timestamp == DateTime.Today);

        // Two points: both show their references.
        var twoPoints = await AdjustAsync(device, MVClass.Temperature, (25, CalibrationPointType.Lower), (30, CalibrationPointType.Upper));
        Assert.NotEqual(1, twoPoints.Gain);
        Assert.Equal(25, twoPoints.LowerPt * twoPoints.Gain + twoPoints.Offset, 0.001);
        Assert.Equal(30, twoPoints.UpperPt * twoPoints.Gain + twoPoints.Offset, 0.001);

        // Humidity (about 51 %RH measured): its own offset moves.
        var humidity = await AdjustAsync(device, MVClass.RelHumidity, (60, CalibrationPointType.Lower));
        Assert.NotEqual(0, humidity.Offset);
        Assert.Equal(60, humidity.LowerPt * humidity.Gain + humidity.Offset, 0.001);

        // The factory settings list an adjustment per measurand; applying them restores offset 0 and gain 1.
        foreach (var reset in device.FactorySettings.Where(x => x.Type == FactoryResetType.Adjustment))
            await device.ApplyFactorySettingsAsync(reset);
        await device.InitFeaturesAsync([DeviceFeature.CustomerCalibration]);
        Assert.All(device.CustomerCalibration, x => Assert.Equal((0, 1), (x.Offset, x.Gain)));
    }

    [Fact]
    public async Task MultiPointCalibration_IsWrittenReadBackAndCleared()
    {
        await using var device = await OpenAsync("HTS801", DeviceFeature.CustomerCalibration, DeviceFeature.FactorySettings);
        await device.InitFeaturesAsync([DeviceFeature.MultiPointCalibration]);
        var calibration = await device.GetMultiPointCalibrationAsync();
        var temperature = calibration.Tables.First();
        Assert.Empty(temperature.Entries);

        // As the multi-point screen: the entries of a table are replaced and the whole calibration is written.
        temperature.Entries = [new(10f, 0.5f), new(30f, -0.25f)];
        await device.SetMultiPointCalibrationAsync(calibration);
        await device.InitFeaturesAsync([DeviceFeature.MultiPointCalibration]);
        Assert.Equal(temperature.Entries, (await device.GetMultiPointCalibrationAsync()).Tables.First().Entries);
        Assert.Contains(await device.GetCalibrationInfoAsync(), x => x.Name.Contains("multi-point"));

        // Its factory reset item clears the table on the device.
        await device.InitFeaturesAsync([DeviceFeature.FactorySettings]);
        await device.ApplyFactorySettingsAsync(device.FactorySettings.Single(x => x is IMultiPointCalibrationTable t && t.Measurand == temperature.Measurand));
        await device.InitFeaturesAsync([DeviceFeature.MultiPointCalibration]);
        Assert.Empty((await device.GetMultiPointCalibrationAsync()).Tables.First().Entries);
    }
}
