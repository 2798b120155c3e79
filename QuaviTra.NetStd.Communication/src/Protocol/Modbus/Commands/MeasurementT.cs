/*
 * Reads a device's temperature over Modbus in Celsius, Fahrenheit and Kelvin, each from its own
 * fixed register, using ReadMeasurementData.ReadDataFromFloatRegisterAsync. ReadAsync fetches all
 * three units and keys them by MVCode, while the three single-unit methods each fetch one register
 * and return an (MVCode, value) tuple. No state is shared between calls, and failures come back as
 * NaN instead of exceptions.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.MCP2221.Features.BaseFeature;

namespace QuaviTra.NetStd.Communication.Protocol.Modbus.Commands;

public class MeasurementT
{
    private static ushort _tempCelciusRegisterAddress = 1002;
    private static ushort _tempFarenheitRegisterAddress = 1004;
    private static ushort _tempKelvinRegisterAddress = 1008;

    /// <summary>
    /// Both paths return exactly the keys T, TF and TK, so callers can index all three without
    /// checking.
    /// </summary>
    public static async Task<IReadOnlyDictionary<MVCode, Double>> ReadAsync(IModbusProtocol modbus)
    {
        var result = new Dictionary<MVCode, Double>();

        try
        {
            // Three reads in order C, F, K; a failure in any of them discards values already read
            // and returns NaN for all three.
            var tC = await ReadMeasurementData.ReadDataFromFloatRegisterAsync(modbus, _tempCelciusRegisterAddress);
            var tF = await ReadMeasurementData.ReadDataFromFloatRegisterAsync(modbus, _tempFarenheitRegisterAddress);
            var tK = await ReadMeasurementData.ReadDataFromFloatRegisterAsync(modbus, _tempKelvinRegisterAddress);
            // The adds run only after all three reads succeed, so the dictionary is never returned
            // half-filled.
            result.Add(MVCode.T, tC);
            result.Add(MVCode.TF, tF);
            result.Add(MVCode.TK, tK);
        }
        catch (Exception)
        {
            return new Dictionary<MVCode, Double>()
            {
                { MVCode.T, Double.NaN },
                { MVCode.TF, Double.NaN },
                { MVCode.TK, Double.NaN },
            };
        }

        return result;
    }

    public static async Task<(MVCode mvCode, Double measuredValue)> ReadDegreesCelciusAsync(IModbusProtocol modbus)
    {
        try
        {
            var tC = await ReadMeasurementData.ReadDataFromFloatRegisterAsync(modbus, _tempCelciusRegisterAddress);
            return (MVCode.T, tC);
        }
        catch (Exception)
        {
            // Errors become NaN, so a NaN reading means the transfer failed, not a real
            // temperature.
            return (MVCode.T, Double.NaN);
        }
    }

    /// <summary>
    /// Follows the Celsius method's pattern, so a failed read gives (TF, NaN).
    /// </summary>
    public static async Task<(MVCode mvCode, Double measuredValue)> ReadDegreesFarenheitAsync(IModbusProtocol modbus)
    {
        try
        {
            var tF = await ReadMeasurementData.ReadDataFromFloatRegisterAsync(modbus, _tempFarenheitRegisterAddress);
            return (MVCode.TF, tF);
        }
        catch (Exception)
        {
            return (MVCode.TF, Double.NaN);
        }
    }

    /// <summary>
    /// A failed read gives (TK, NaN), so the key stays the same as on success.
    /// </summary>
    public static async Task<(MVCode mvCode, Double measuredValue)> ReadDegreesKelvinAsync(IModbusProtocol modbus)
    {
        try
        {
            var tK = await ReadMeasurementData.ReadDataFromFloatRegisterAsync(modbus, _tempKelvinRegisterAddress);
            return (MVCode.TK, tK);
        }
        catch (Exception)
        {
            return (MVCode.TK, Double.NaN);
        }
    }
}
