using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace QuaviTra
{
    /// <summary>
    /// ASCII string helpers for device text fields.
    /// </summary>
    public static class StringHelper
	{
		/// <summary>
		/// Reads ASCII text from data, starting at offset, for length bytes (-1: up to the end).
		/// The length is clamped to the data, and the text ends at the first NUL byte.
		/// </summary>
		public static string ExtractStringContent(this byte[] data, int offset = 0, int length = -1)
		{
			if (offset >= data.Length)
			{
				return string.Empty;
			}

			int count = data.Length - offset;
			if (length >= 0 && length < count)
			{
				count = length;
			}

			int end = Array.IndexOf(data, (byte)0, offset, count);
			if (end >= 0)
			{
				count = end - offset;
			}

			return Encoding.ASCII.GetString(data, offset, count);
		}

		/// <summary>
		/// Returns the ASCII bytes of the text, one byte per character.
		/// </summary>
		public static byte[] StringToByteArray(string text)
		{
			return Encoding.ASCII.GetBytes(text);
		}

		/// <summary>
		/// Cuts the text to maxLength characters; with minusOne to maxLength - 1, which leaves room
		/// for a terminating NUL in a field of maxLength bytes.
		/// </summary>
		public static string Truncate(string text, int maxLength, bool minusOne)
		{
			int max = minusOne ? maxLength - 1 : maxLength;
			if (string.IsNullOrEmpty(text) || text.Length <= max)
			{
				return text;
			}

			return text.Substring(0, max);
		}

		/// <summary>
		/// Appends the ASCII bytes of the text to the list; a fixedLength above 0 pads with NUL bytes
		/// or cuts to that many bytes.
		/// </summary>
		public static void AddStringToByteList(string text, List<byte> list, int fixedLength)
		{
			byte[] bytes = StringToByteArray(text);
			if (fixedLength > 0)
			{
				Array.Resize(ref bytes, fixedLength);
			}

			list.AddRange(bytes);
		}

		public static string RemoveAllButDigits(string text)
		{
			return new string(text.Where(c => c >= '0' && c <= '9').ToArray());
		}

		/// <summary>
		/// Parses the text as an integer; 0 if it is none.
		/// </summary>
		public static int ToInt(this string text)
		{
			return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : 0;
		}
	}
}
