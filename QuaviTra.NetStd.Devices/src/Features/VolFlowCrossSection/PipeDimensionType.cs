namespace QuaviTra.NetStd.Devices.Features.VolFlowCrossSection
{
    /// <summary>
    /// Type of the pipe dimension: diameter or cross section.
    /// </summary>
    public enum PipeDimensionType
    {
        /// <summary>
        /// Decides which value is used: diameter or cross section.
        /// </summary>
        Diameter,
        CrossSection,
    }
}
