/*
 * Reads and writes the measurement interval, CO2 coefficient and customer CO2 offset over Modbus.
 * The setting descriptors given to the constructor supply the limits that the setters check
 * against. Each setter writes its value and then sends the start-continuous-mode command, while
 * the getters only forward to the Modbus commands.
 */
using QuaviTra.NetStd.Communication.Protocol.Modbus.Commands;
using QuaviTra.NetStd.Devices.MCP2221.Features.BaseFeature;

namespace QuaviTra.NetStd.Devices.MCP2221.Features.SensorSettings;
public class SensorSettingsFeature : FeatureBase, ISensorSettingsFeature
{
    public SensorSettingsFeature(Communication.Protocol.Modbus.IModbusProtocol transmission,
        ISensorSetting intervalSetting, ISensorSetting coefficientSetting, ISensorSetting offsetSetting) : base(transmission)
    {
        MeasurementIntervalSetting = intervalSetting;
        Co2CoefficientSetting = coefficientSetting;
        Co2OffsetSetting = offsetSetting;


    }

    public ISensorSetting MeasurementIntervalSetting { get; }

    public ISensorSetting Co2CoefficientSetting { get; }

    public ISensorSetting Co2OffsetSetting { get;  }

    public async Task<ushort> GetCo2CoefficientAsync()
    {
        return await Co2Coefficient.GetCo2Coefficient(_transmission);
    }

    public async Task<Int16> GetCustomerCo2OffsetAsync()
    {
        return await Co2CustomerOffset.GetCustomerCo2Offset(_transmission);
    }

    public async Task<ushort> GetMeasurementIntervalAsync()
    {
        return await MeasurementInterval.GetMeasurementInterval(_transmission);
    }

    public async Task SetCo2CoefficientAsync(ushort coefficient)
    {
        // Limits are inclusive and come from the descriptor: with EE895's 1–20, a value of 0 or 21
        // throws before anything is sent.
        if (coefficient < Co2CoefficientSetting.ValueLimit.Lower || coefficient > Co2CoefficientSetting.ValueLimit.Upper)
        {
            throw new ArgumentOutOfRangeException(nameof(coefficient), "Value must be between 1 and 20");
        }
        await Co2Coefficient.SetCo2Coefficient(_transmission, coefficient);
        // Continuous mode is restarted only after the write has completed; a failed write skips
        // it.
        await ContinuousMeasurement.StartContinuousModeAsync(_transmission);
    }

    public async Task SetCustomerCo2OffsetAsync(Int16 offset)
    {
        // There is no range check here, so any Int16 value is written.
        await Co2CustomerOffset.SetCustomerCo2Offset(_transmission, offset);
        await ContinuousMeasurement.StartContinuousModeAsync(_transmission);
    }

    public async Task SetMeasurementIntervalAsync(ushort interval)
    {
        // With EE895's 100–36000, both 100 and 36000 pass and 99 throws.
        if (interval < MeasurementIntervalSetting.ValueLimit.Lower || interval > MeasurementIntervalSetting.ValueLimit.Upper)
        {
            throw new ArgumentOutOfRangeException(nameof(interval), "Min Value: 100, Max Value: 36000");
        }

        await MeasurementInterval.SetMeasurementInterval(_transmission, interval);
        await ContinuousMeasurement.StartContinuousModeAsync(_transmission);
    }
}
