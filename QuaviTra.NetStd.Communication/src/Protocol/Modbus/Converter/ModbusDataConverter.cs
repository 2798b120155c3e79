/*
 * Flattens Modbus registers into bytes, high byte first: registers { 0x4142, 0x0043 } become 0x41,
 * 0x42, 0x00, 0x43, so the result is twice as long.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Modbus.Converter;

/// <summary>
/// Converter class to handle Modbus data convertions
/// </summary>
public static class ModbusDataConverter
{
    public static byte[] ConvertUshortArrayToByteArray(ushort[] data)
    {
        var retVal = new byte[data.Length * 2];

        Int32 j = 0;
        foreach (var item in data)
        {
            retVal[j++] = (byte)((item >> 8) & 0xFF);
            retVal[j++] = (byte)(item & 0xFF);
        }

        return retVal;
    }
}
