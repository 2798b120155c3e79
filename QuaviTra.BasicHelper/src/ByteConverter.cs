using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace QuaviTra.DataTypeConverter
{
    /// <summary>
    /// Converts values to and from bytes. Little-endian by default (EE31 fields);
    /// reverseByteOrder = true reads big-endian.
    /// </summary>
    public static class ByteConverter
	{
		/// <summary>
		/// Writes the value little-endian into data, starting at offset.
		/// </summary>
		public static void CopyToArray<T>(T value, byte[] data, int offset) where T : unmanaged
		{
			Span<byte> target = data.AsSpan(offset, Unsafe.SizeOf<T>());
			MemoryMarshal.Write(target, in value);
			if (!BitConverter.IsLittleEndian)
			{
				target.Reverse();
			}
		}

		/// <summary>
		/// Appends the little-endian bytes of the value to the list.
		/// </summary>
		public static void AppendToList<T>(T value, List<byte> list) where T : unmanaged
		{
			byte[] bytes = new byte[Unsafe.SizeOf<T>()];
			CopyToArray(value, bytes, 0);
			list.AddRange(bytes);
		}

		public static float ToFloat(this byte[] data, int offset, bool reverseByteOrder = false)
		{
			return BitConverter.ToSingle(GetOrdered(data, offset, 4, reverseByteOrder));
		}

		public static double ToDouble(this byte[] data, int offset, bool reverseByteOrder = false)
		{
			return BitConverter.ToDouble(GetOrdered(data, offset, 8, reverseByteOrder));
		}

		public static short ToInt16(this byte[] data, int offset = 0, bool reverseByteOrder = false)
		{
			return BitConverter.ToInt16(GetOrdered(data, offset, 2, reverseByteOrder));
		}

		public static int ToInt32(this byte[] data, int offset, bool reverseByteOrder = false)
		{
			return BitConverter.ToInt32(GetOrdered(data, offset, 4, reverseByteOrder));
		}

		public static ushort ToUInt16(this byte[] data, int offset, bool reverseByteOrder = false)
		{
			return BitConverter.ToUInt16(GetOrdered(data, offset, 2, reverseByteOrder));
		}

		public static uint ToUInt32(this byte[] data, int offset, bool reverseByteOrder = false)
		{
			return BitConverter.ToUInt32(GetOrdered(data, offset, 4, reverseByteOrder));
		}

		/// <summary>
		/// Returns the start indexes of every occurrence of pattern in data.
		/// </summary>
		public static List<long> FindSequences(this byte[] data, byte[] pattern)
		{
			var found = new List<long>();
			for (int i = 0; i + pattern.Length <= data.Length; i++)
			{
				if (data.AsSpan(i, pattern.Length).SequenceEqual(pattern))
				{
					found.Add(i);
				}
			}

			return found;
		}

		/// <summary>
		/// Copies size bytes from offset, turned into the machine's byte order.
		/// </summary>
		private static byte[] GetOrdered(byte[] data, int offset, int size, bool reverseByteOrder)
		{
			byte[] bytes = data.AsSpan(offset, size).ToArray();
			if (reverseByteOrder == BitConverter.IsLittleEndian)
			{
				Array.Reverse(bytes);
			}

			return bytes;
		}
	}
}
