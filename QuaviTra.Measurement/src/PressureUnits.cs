namespace QuaviTra.Measurement
{
    /// <summary>
    /// Pressure unit codes.
    /// </summary>
    public static class PressureUnits
    {
        /// <summary>Pascal, the base code of <see cref="MVClass.Pressure"/>.</summary>
        public const MVCode Pa = MVCode.DiffPressure__Pa;
    }
}
