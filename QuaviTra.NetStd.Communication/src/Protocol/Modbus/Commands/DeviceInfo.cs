/*
 * Reads identity data from fixed holding registers: the serial number from eight registers at 0,
 * the firmware version from the single register at 8 and the device name from eight registers at
 * 9. Text registers are split into bytes, high byte first, and handed to
 * StringHelper.ExtractStringContent.
 */
using QuaviTra.NetStd.Communication.Protocol.Modbus.Converter;

namespace QuaviTra.NetStd.Communication.Protocol.Modbus.Commands;

public class DeviceInfo
{
    private static ushort _serialRegisterAddress = 0;
    private static ushort _deviceNameRegisterAddress = 9;
    private static ushort _fwVersionRegisterAddress = 8;

    public static async Task<String> GetSerialNumberAsync(IModbusProtocol modbus)
    {
        var serialNumberRegisterValues = await modbus.ReadAsync(_serialRegisterAddress, 8);
        return StringHelper.ExtractStringContent(ModbusDataConverter.ConvertUshortArrayToByteArray(serialNumberRegisterValues));
    }

    public static async Task<String> GetDeviceNameAsync(IModbusProtocol modbus)
    {
        var deviceNameRegisterValues = await modbus.ReadAsync(_deviceNameRegisterAddress, 8);
        return StringHelper.ExtractStringContent(ModbusDataConverter.ConvertUshortArrayToByteArray(deviceNameRegisterValues));
    }

    public static async Task<String> GetFwVersionAsync(IModbusProtocol modbus)
    {
        var fwVersionRegisterValue = await modbus.ReadAsync(_fwVersionRegisterAddress, 1);
        // The high byte is the major part and the low byte is printed with two digits, so register
        // 0x0105 gives "V1.05" and 0x010A gives "V1.10".
        var highNibble = (byte)(fwVersionRegisterValue[0] >> 8);
        var lowNibble = (byte)fwVersionRegisterValue[0];
        return $"V{highNibble}.{lowNibble:00}";
    }
}
