namespace QuaviTra.NetStd.Communication.Protocol.Modbus.Commands;

public class ContinuousMeasurement
{
    private static ushort _measurementModeRegisterAddress = 504;

    /// <summary>
    /// Returns true if the device is currently in continuse measurement mode.
    /// </summary>
    /// <param name="modbus"></param>
    /// <returns></returns>
    public static async Task<bool> CheckIfCurrentModeIsContinuous(IModbusProtocol modbus)
    {
        // Only bit 0 of the mode register counts: clear means continuous, set means single shot;
        // the other bits are ignored.
        return ((await modbus.ReadAsync(_measurementModeRegisterAddress, 1))[0] & 0x01) == 0x00;
    }

    /// <summary>
    /// Bring the device to continuse measurement mode.
    /// </summary>
    /// <param name="modbus"></param>
    /// <returns></returns>
    public static async Task StartContinuousModeAsync(IModbusProtocol modbus)
    {
        // Writes the whole register to 0, clearing any other bits too.
        await modbus.WriteAsync(_measurementModeRegisterAddress, 0x00);
    }
}
