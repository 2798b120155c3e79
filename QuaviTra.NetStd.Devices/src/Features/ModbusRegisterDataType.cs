/*
 * Tells whether a Modbus register holds a float or an integer value.
 */
namespace QuaviTra.NetStd.Devices.Features
{
    public enum ModbusRegisterDataType
    {
        Float,
        Integer
    }
}
