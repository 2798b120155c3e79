/*
 * Reads a count of 16-bit registers from a start address and writes one register or several;
 * instances are IDisposable.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Modbus;

public interface IModbusProtocol : IDisposable {
	Task<ushort[]> ReadAsync (ushort registerAddress, ushort numberOfPoints);
	Task WriteAsync (ushort registerAddress, ushort data);
	Task WriteAsync (ushort registerAddress, ushort[] data);
}
