using System.Collections.Generic;

namespace QuaviTra.NetStd.Crc
{
    /// <summary>
    /// Performs an 8-bit additive checksum calculation (sum of all bytes, modulo 256).
    /// </summary>
    public class CrcEE31
	{
		/// <summary>
		/// Calculates the checksum for the provided data.
		/// </summary>
		/// <param name="buffer">The data buffer to be processed.</param>
		/// <returns>The checksum.</returns>
		public static byte Get(IEnumerable<byte> buffer)
		{
			// An empty buffer returns 0.
			byte crc = 0;

			foreach (byte b in buffer)
			{
				// Byte addition wraps modulo 256, so 200 + 100 gives 44, and byte order never
				// affects the result.
				crc += b;
			}

			return crc;
		}
	}
}
