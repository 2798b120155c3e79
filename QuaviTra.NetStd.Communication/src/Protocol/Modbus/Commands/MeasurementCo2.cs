/*
 * Reads CO2 values stored as floats in holding registers, the averaged value at 1060 and the raw
 * value at 1062, through ReadMeasurementData.ReadDataFromFloatRegisterAsync. Every method catches
 * any exception and reports Double.NaN instead, so callers get a value for each MVCode they asked
 * for rather than an error.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.MCP2221.Features.BaseFeature;

namespace QuaviTra.NetStd.Communication.Protocol.Modbus.Commands;

public class MeasurementCo2
{
    private static ushort _rawDataRegisterAddress = 1062;
    private static ushort _avgDataRegisterAddress = 1060;

    public static async Task<IDictionary<MVCode, double>> ReadAsync(IModbusProtocol modbus)
    {
        var result = new Dictionary<MVCode, double>();

        // The average is read before the raw value; if either read throws, any value already read
        // is dropped and both codes come back as NaN.
        try
        {
            var co2Avg = await ReadMeasurementData.ReadDataFromFloatRegisterAsync(modbus, _avgDataRegisterAddress);
            var co2Raw = await ReadMeasurementData.ReadDataFromFloatRegisterAsync(modbus, _rawDataRegisterAddress);
            result.Add(MVCode.CO2, co2Raw);
            result.Add(MVCode.CO2Avg, co2Avg);
        }
        catch (Exception)
        {
            return new Dictionary<MVCode, Double>()
            {
                { MVCode.CO2, Double.NaN },
                { MVCode.CO2Avg, Double.NaN },
            };
        }

        return result;
    }

    /// <summary>
    /// Reads only the raw register, so it makes one helper call instead of the two in ReadAsync.
    /// </summary>
    public static async Task<(MVCode mvCode, Double measuredValue)> ReadRawAsync(IModbusProtocol modbus)
    {
        try
        {
            var co2Raw = await ReadMeasurementData.ReadDataFromFloatRegisterAsync(modbus, _rawDataRegisterAddress);
            return (MVCode.CO2, co2Raw);
        }
        catch (Exception)
        {

            return (MVCode.CO2, Double.NaN);
        }
    }

    public static async Task<(MVCode mvCode, Double measuredValue)> ReadAvgAsync(IModbusProtocol modbus)
    {
        try
        {
            var co2Avg = await ReadMeasurementData.ReadDataFromFloatRegisterAsync(modbus, _avgDataRegisterAddress);
            return (MVCode.CO2Avg, co2Avg);
        }
        catch (Exception)
        {

            return (MVCode.CO2Avg, Double.NaN);
        }
    }
}
