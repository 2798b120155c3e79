namespace QuaviTra.NetStd.Communication.Protocol.Modbus.Commands;

public class Co2Coefficient
{
    private static ushort _co2CoefficientAddress = 5201;

    /// <summary>
    /// Set a costume CO2 coefficient with this method. This will have affect on all further measurements.
    /// </summary>
    /// <param name="modbus"></param>
    /// <param name="coefficient"></param>
    /// <returns></returns>
    public static async Task SetCo2Coefficient(IModbusProtocol modbus, ushort coefficient)
    {
        await modbus.WriteAsync(_co2CoefficientAddress, coefficient);
    }

    /// <summary>
    /// Get the costume CO2 coefficient with this method.
    /// </summary>
    /// <param name="modbus"></param>
    /// <returns></returns>
    public static async Task<ushort> GetCo2Coefficient(IModbusProtocol modbus)
    {
        // Throws IndexOutOfRangeException when ReadAsync returned an empty array.
        var data = await modbus.ReadAsync(_co2CoefficientAddress, 1);
        return data[0];
    }
}
