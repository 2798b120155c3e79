namespace QuaviTra.NetStd.Communication.Protocol.Modbus.Commands;

public class MeasurementInterval
{
    private static ushort _measurementIntervalAddress = 5200;

    /// <summary>
    /// Update the MeasurementInterval on the device.
    /// </summary>
    /// <param name="modbus"></param>
    /// <param name="interval"></param>
    /// <returns></returns>
    public static async Task SetMeasurementInterval(IModbusProtocol modbus, ushort interval)
    {
        // The value is passed through unscaled; its unit is defined by the device.
        await modbus.WriteAsync(_measurementIntervalAddress, interval);
    }

    /// <summary>
    /// Get the current MeasurementInterval from the device.
    /// </summary>
    /// <param name="modbus"></param>
    /// <returns></returns>
    public static async Task<ushort> GetMeasurementInterval(IModbusProtocol modbus)
    {
        // An empty read from a disposed transport makes the indexer throw.
        var registerData = await modbus.ReadAsync(_measurementIntervalAddress, 1);
        return registerData[0];
    }
}
