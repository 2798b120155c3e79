namespace QuaviTra.Measurement
{
    /// <summary>
    /// Maps an EE31 field index to the measurand codes of the SI and the US unit system.
    /// </summary>
    public class MVCodeTranslationData
    {
        /// <summary>Gets or sets the EE31 field index.</summary>
        public int EE31Index { get; set; }

        /// <summary>Gets or sets the code in SI units.</summary>
        public MVCode MVCode { get; set; }

        /// <summary>Gets or sets the code in US units.</summary>
        public MVCode MVCodeUS { get; set; }
    }
}
