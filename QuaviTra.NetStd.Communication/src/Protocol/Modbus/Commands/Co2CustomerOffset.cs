namespace QuaviTra.NetStd.Communication.Protocol.Modbus.Commands;

public class Co2CustomerOffset
{
    private static ushort _co2OffsetAddress = 5202;

    /// <summary>
    /// Set a custom co2 offset with this method. This will have affect on all further measurements. It might take several sec to update all register values.
    /// For more information about the CO2 Offset take a look at the specific device documentation.
    /// </summary>
    /// <param name="modbus"></param>
    /// <param name="offset"></param>
    /// <returns></returns>
    public static async Task SetCustomerCo2Offset(IModbusProtocol modbus, Int16 offset)
    {
        // The cast keeps the two's-complement bits, so -5 is sent as 65531 and read back as -5 by
        // the getter.
        await modbus.WriteAsync(_co2OffsetAddress, (UInt16)offset);
    }

    /// <summary>
    /// Get the custom co2 offset with this method.
    /// </summary>
    /// <param name="modbus"></param>
    /// <returns></returns>
    public static async Task<Int16> GetCustomerCo2Offset(IModbusProtocol modbus)
    {
        var data = await modbus.ReadAsync(_co2OffsetAddress, 1);
        // Reverses the setter cast, so register values above 32767 become negative.
        return (Int16)data[0];
    }
}
