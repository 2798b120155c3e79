namespace QuaviTra.NetStd.Crc
{
    /// <summary>
    /// Performs a CRC-8 checksum calculation for 1-Wire network communication.
    /// Algorithm parameters specified by QuaviTra individually for each telegram type.
    /// </summary>
    public class Crc8OneWireFF
	{
		private static byte[] table;

		/// <summary>
		/// Calculates the checksum for the provided data.
		/// </summary>
		/// <param name="buffer">The data buffer to be processed.</param>
		/// <returns>The checksum.</returns>
		public static byte Get(byte[] buffer)
		{
			// The lookup table is built once, on the first call, from polynomial 0x31 and then
			// reused.
			if (table == null)
			{
				table = CreateTable(0x31);
			}

			// Starts at 0xFF with no final XOR, so an empty buffer returns 0xFF.
			byte crc = 0xff;

			foreach (byte b in buffer)
			{
				crc = table[crc ^ b];
			}

			return crc;
		}

		private static byte[] CreateTable(byte polynomial)
		{
			byte[] crcTable = new byte[256];
			for (int i = 0; i < 256; ++i)
			{
				int curByte = i;
				for (int bit = 0; bit < 8; ++bit)
				{
					if ((curByte & 0x80) != 0)
					{
						curByte = (curByte << 1) ^ polynomial;
					}
					else
					{
						curByte = (curByte << 1);
					}
				}

				// The cast keeps only the low 8 bits. For example, entry 0x01 reaches 0x80 after
				// seven shifts and then becomes 0x31.
				crcTable[i] = (byte)curByte;
			}

            return crcTable;
		}
	}
}
