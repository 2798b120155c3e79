namespace QuaviTra.Measurement
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;

    #endregion Using Directives

    /// <summary>
    /// Converts values between the codes of one class, and relative humidity into water activity (through <see cref="Conversions"/>).
    /// </summary>
    public static class MVConverter
    {
        #region Public methods

        /// <summary>
        /// Converts a value from one code into another code of the same class.
        /// </summary>
        /// <param name="from">The code of <paramref name="value"/>.</param>
        /// <param name="to">The code to convert to.</param>
        /// <param name="value">The value.</param>
        /// <returns>The converted value.</returns>
        /// <exception cref="ArgumentException">There is no conversion from <paramref name="from"/> to <paramref name="to"/>.</exception>
        public static double ConvertMeasurement(this MVCode from, MVCode to, double value)
        {
            return ConvertMeasurement(from, to, value, false);
        }

        /// <summary>
        /// Converts values from one code into another code of the same class.
        /// </summary>
        /// <exception cref="ArgumentException">There is no conversion from <paramref name="from"/> to <paramref name="to"/>.</exception>
        public static IEnumerable<double> ConvertMeasurements(MVCode from, MVCode to, IEnumerable<double> values)
        {
            return values.Select(x => ConvertMeasurement(from, to, x, false)).ToArray();
        }

        #endregion Public methods

        #region Internal methods

        /// <summary>
        /// Converts a value; a difference value is converted without offset.
        /// </summary>
        internal static double ConvertMeasurement(MVCode from, MVCode to, double value, bool isRelativeValue)
        {
            if (from == to)
            {
                return value;
            }

            // Water activity (aw = RH / 100) is the one quantity derived across classes.
            bool convertible = !from.IsDifferentClass(to)
                || (from.GetClass() == MVClass.Humidity && to.GetClass() == MVClass.WaterActivity);
            MeasValue result;
            if (convertible
                && Conversions.Instance.ConvertMeasValueIfNeeded(to, new MeasValue(from, MVOrigin.Value, value, isRelativeValue), out result))
            {
                return result.Value;
            }

            throw new ArgumentException("No conversion from " + from + " to " + to + ".", nameof(to));
        }

        #endregion Internal methods
    }
}
