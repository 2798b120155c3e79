using QuaviTra.NetStd.Communication.Protocol.I2C.Commands;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Communication.Protocol.I2C;
/// <summary>
/// The cmd-based ReadAsync checks CRC by default, while the length-only ReadAsync does not. Callers
/// relying on defaults get different checking.
/// </summary>
public interface II2CProtocol {
	/// <summary>
	/// The address is fixed per instance, unlike ITransmissionLayerI2C, where every read and write
	/// takes an address.
	/// </summary>
	byte SlaveAddress { get; }
	void Close ();
	/// <summary>
	/// SoftClose and Close both exist on the I2C protocol and on ITransmissionLayerI2C, which lets
	/// the protocol map onto the layer call for call.
	/// </summary>
	void SoftClose ();
	bool SetClockDivisor (int clockDivisor);

	/// <summary>
	/// Reads from I2C asynchronously.
	/// </summary>
	/// <param name="cmd">The data to send. Ends the result immediatetly after the data is sent. So no frequency is set.</param>
	/// <param name="length">response length</param>
	/// <returns></returns>
	Task<byte[]> ReadAsync (byte[] cmd, int length, bool checkCrc = true, int[] ? crcBytes = null, bool stopAfterSend = false);

	/// <summary>
	/// Reads from I2C asynchronously.
	/// </summary>
	/// <param name="memAddr">The memory address.</param>
	/// <param name="length">response length</param>
	/// <returns></returns>
	Task<byte[]> ReadAsync (byte[] cmd, byte memAddr, int length);

	/// <summary>
	/// Reads bytes with pregiven cmd from I2C asynchronously.
	/// </summary>
	/// <param name="memAddr">The memory address.</param>
	/// <param name="length">The length.</param>
	/// <returns>Task&lt;System.Byte[]&gt;.</returns>
	Task<byte[]> ReadAsync (byte memAddr, int length, bool stopAfterSend);

	/// <summary>
	/// Reads bytes from I2C asynchronously.
	/// </summary>
	/// <param name="length">response length</param>
	/// <returns></returns>
	Task<byte[]> ReadAsync (int length, bool checkCRC = false, int[] ? crcBytes = null);

	/// <summary>
	/// Writes to I2C asynchronously.
	/// </summary>
	/// <param name="cmd">The data to send </param>
	/// <returns></returns>
	Task WriteAsync (byte[] cmd);

	/// <summary>
	/// Writes to I2C asynchronously.
	/// </summary>
	/// <param name="cmd">The cmd.</param>
	/// <param name="memAddr">The memory address.</param>
	/// <param name="data">The data to send.</param>
	/// <returns></returns>
	Task WriteAsync (byte[] cmd, byte memAddr, byte[] data);

	/// <summary>
	/// Writes to I2C asynchronously.
	/// </summary>
	/// <param name="memAddr">The memory address.</param>
	/// <param name="data">The data to send.</param>
	/// <returns></returns>
	Task WriteAsync (byte memAddr, byte[] data);
}
