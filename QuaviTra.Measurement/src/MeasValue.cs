namespace QuaviTra.Measurement
{
    #region Using Directives

    using System;

    #endregion Using Directives

    /// <summary>
    /// A measurement value with its measurand code.
    /// </summary>
    public class MeasValue
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasValue"/> class.
        /// </summary>
        /// <param name="code">The measurand code.</param>
        /// <param name="origin">The origin.</param>
        /// <param name="value">The value.</param>
        /// <param name="isRelativeValue">true for a difference value (converted without offset).</param>
        public MeasValue(MVCode code, MVOrigin origin, double value, bool isRelativeValue = false)
        {
            this.Code = code;
            this.Origin = origin;
            this.Value = value;
            this.IsRelativeValue = isRelativeValue;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasValue"/> class with the value converted
        /// from <paramref name="code"/> into <paramref name="targetCode"/>.
        /// </summary>
        /// <param name="code">The measurand code of <paramref name="value"/>.</param>
        /// <param name="origin">The origin.</param>
        /// <param name="value">The value.</param>
        /// <param name="targetCode">The code to convert to.</param>
        /// <param name="verboseLogging">Kept for the callers; nothing is logged.</param>
        /// <exception cref="ArgumentException">The value cannot be converted into <paramref name="targetCode"/>.</exception>
        public MeasValue(MVCode code, MVOrigin origin, double value, MVCode targetCode, bool verboseLogging = true)
            : this(code, origin, value)
        {
            this.EnsureMVCode(targetCode);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasValue"/> class as a copy.
        /// </summary>
        /// <param name="other">The value to copy.</param>
        public MeasValue(MeasValue other)
            : this(other.Code, other.Origin, other.Value, other.IsRelativeValue)
        {
        }

        #endregion Constructors

        #region Public properties

        /// <summary>Gets or sets the measurand code.</summary>
        public MVCode Code { get; set; }

        /// <summary>Gets the origin.</summary>
        public MVOrigin Origin { get; }

        /// <summary>Gets or sets the value.</summary>
        public double Value { get; set; }

        /// <summary>Gets a value indicating whether this is a difference value.</summary>
        public bool IsRelativeValue { get; }

        #endregion Public properties

        #region Public methods

        /// <summary>
        /// Converts code and value in place into <paramref name="targetCode"/>.
        /// </summary>
        /// <param name="targetCode">The code to convert to.</param>
        /// <exception cref="ArgumentException">The value cannot be converted into <paramref name="targetCode"/>.</exception>
        public void EnsureMVCode(MVCode targetCode)
        {
            if (this.Code != targetCode)
            {
                this.Value = MVConverter.ConvertMeasurement(this.Code, targetCode, this.Value, this.IsRelativeValue);
                this.Code = targetCode;
            }
        }

        #endregion Public methods
    }
}
