/*
 * Adds CO2 measurement and MCP2221 feature objects to the Modbus device base. The constructor
 * builds measurement-mode and sensor-settings features on the same Modbus protocol as the base.
 * ReadMeasurandsAsync and the two feature properties hide same-named base members instead of
 * overriding them. Because the class lists IMcpDevice again, calls through that interface reach
 * these versions, while calls through a McpDeviceBase reference still get the base reading or
 * NotSupportedException.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Modbus;
using QuaviTra.NetStd.Communication.Protocol.Modbus.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.MCP2221.Features.MeasurementModes;
using QuaviTra.NetStd.Devices.MCP2221.Features.SensorSettings;
using QuaviTra.NetStd.Devices.MCP2221.Features.SensorInfo;

namespace QuaviTra.NetStd.Devices.MCP2221;
internal class EE895EvalBoard : McpDeviceBase, IMcpDevice
{
    IMeasurementModesFeature _measurementModes;
    ISensorSettingsFeature _sensorSettings;
    public EE895EvalBoard(IModbusProtocol modbus) : base(modbus)
    {
        // InitSensorSettingsFeature runs after the base constructor has stored the protocol in
        // _modbus, so both features use the same protocol.
        _measurementModes = new MeasurementModesFeature(modbus);
        _sensorSettings = InitSensorSettingsFeature();
    }
    public override HashSet<Devices.Features.DeviceFeature> AvailableFeatures =>
        _availableFeatures.Append(Devices.Features.DeviceFeature.LiveValues,
                Devices.Features.DeviceFeature.Mcp2221MeasurementMode,
                Devices.Features.DeviceFeature.Mcp2221SensorSettings);

    /// <summary>
    /// These are the base three codes plus CO2 concentration and CO2 flow, both limited to 0–2000.
    /// </summary>
    public override IReadOnlyCollection<(Measurement.MVCode mVCode, Common.Limit<double> limit, Measurement.MVCode? alsoApliesTo)> AvailableMVCodes =>
        [
        (MVCode.Temperature, new Common.Limit<double> (-40, 60), null),
        (MVCode.Humidity, new Common.Limit<double>(-40, 140),null),
        (MVCode.Dewpoint, new Common.Limit<double>(0, (60 + Globals.ZERO_CELCIUS)), null),
        (MVCode.Co2Concentration,new Common.Limit<double>(0,2000),null),
        (MVCode.Co2Flow,new Common.Limit<double>(0,2000),null)

        ];

    public IMeasurementModesFeature MeasurementModes => _measurementModes;
    public ISensorSettingsFeature SensorSettings => _sensorSettings;

    public new async Task<IReadOnlyDictionary<MVCode, double>> ReadMeasurandsAsync()
    {

        // Without a protocol no read is tried, and all five codes come back as NaN.
        if (ModbusProtocol is null)
        {
            return new Dictionary<MVCode, double>()
            {
                { MVCode.Temperature,Double.NaN},
                { MVCode.Humidity, Double.NaN },
                { MVCode.Dewpoint, Double.NaN },
                { MVCode.Co2Concentration, Double.NaN },
                { MVCode.Co2Flow, Double.NaN }
            };
        }
        try
        {
            // The base result is read-only, so it is copied before the two CO2 values are added;
            // Add throws if a CO2 code is already present.
            var values = new Dictionary<MVCode, double>(await base.ReadMeasurandsAsync());

            var co2Raw = await MeasurementCo2.ReadRawAsync(ModbusProtocol);
            var co2Avg = await MeasurementCo2.ReadAvgAsync(ModbusProtocol);

            values.Add(co2Raw.mvCode, co2Raw.measuredValue);
            values.Add(co2Avg.mvCode, co2Avg.measuredValue);

            return values;
        }
        catch (Exception)
        {

            // Any read failure reaches the caller unchanged.
            throw;
        }



    }

    ISensorSettingsFeature InitSensorSettingsFeature()
    {
        SensorSetting intervalSetting = new SensorSetting
        {
            SettingsType = SettingsType.Interval,
            ValueLimit = new Common.Limit<double>(100, 36000),
            Label = "measInterval".GetLocalizedString(),
            Unit = "tenthsSecond".GetLocalizedString(),
        };

        SensorSetting coefficientSetting = new SensorSetting
        {
            SettingsType = SettingsType.Coefficient,
            ValueLimit = new Common.Limit<double>(1, 20),
            Label = StringLoader.MVClassString(MVClass.Mfp)

        };

        // The offset limit spans the whole Int16 range, matching the setter's parameter type.
        SensorSetting co2OffsetSetting = new SensorSetting
        {
            SettingsType = SettingsType.Offset,
            ValueLimit = new Common.Limit<double>(short.MinValue, short.MaxValue),
            Label = "Co2Offset".GetLocalizedString(),
            Unit = StringLoader.MVCodeString(MVCode.Co2Offset),

        };

        // The argument order must be interval, coefficient, offset, matching the feature's
        // constructor.
        return new SensorSettingsFeature(_modbus, intervalSetting, coefficientSetting, co2OffsetSetting);
    }

}
