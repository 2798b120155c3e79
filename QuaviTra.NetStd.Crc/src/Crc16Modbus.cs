using System.Collections.Generic;

namespace QuaviTra.NetStd.Crc
{
    /// <summary>
    /// Performs a CRC-16/Modbus checksum calculation (polynomial 0xA001 reflected, initial value 0xFFFF, no final xor).
    /// </summary>
    public class Crc16Modbus
	{
		/// <summary>
		/// Calculates the checksum for the provided data.
		/// </summary>
		/// <param name="buffer">The data buffer to be processed.</param>
		/// <returns>The checksum; on the wire the low byte goes first.</returns>
		public static ushort Get(IEnumerable<byte> buffer)
		{
			ushort crc = 0xFFFF;
			foreach (byte b in buffer)
			{
				crc ^= b;
				for (int i = 0; i < 8; i++)
				{
					crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
				}
			}
			return crc;
		}
	}
}
