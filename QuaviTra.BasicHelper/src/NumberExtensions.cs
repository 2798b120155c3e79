using System;
using System.Globalization;

namespace QuaviTra
{
    /// <summary>
    /// Extensions for numeric values.
    /// </summary>
    public static class NumberExtensions
	{
		/// <summary>
		/// Returns the bytes of the value in the machine's byte order (BitConverter).
		/// </summary>
		public static byte[] GetBytes(this float value)
		{
			return BitConverter.GetBytes(value);
		}

		/// <summary>
		/// Widens the float to the double with the same shortest decimal form, e.g. 0.1f gives 0.1
		/// instead of 0.100000001490116.
		/// </summary>
		public static double ToDoubleWithFloatResolution(this float value)
		{
			return double.Parse(value.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
		}
	}
}
