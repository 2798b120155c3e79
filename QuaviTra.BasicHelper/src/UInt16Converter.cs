using System;
using System.Globalization;

namespace QuaviTra.DataTypeConverter
{
    /// <summary>
    /// Parses unsigned 16-bit numbers, decimal or hexadecimal with a 0x prefix.
    /// </summary>
    public static class UInt16Converter
	{
		public static ushort Parse(string s, IFormatProvider provider)
		{
			if (s.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
			{
				return ushort.Parse(s.Substring(2), NumberStyles.HexNumber, provider);
			}

			return ushort.Parse(s, provider);
		}
	}
}
