namespace QuaviTra.NetStd.Devices.Features.VolFlowCrossSection
{
    /// <summary>
    /// Volume Flow Cross Section feature.
    /// </summary>
    public interface IVolFlowCrossSection
    {
        /// <summary>
        /// Gets or sets the pipe cross section in mm^2.
        /// </summary>
        float CrossSectionMm2 { get; set; }

        /// <summary>
        /// Gets or sets the diameter in mm.
        /// </summary>
        float DiameterMm { get; set; }

        /// <summary>
        /// Gets or sets the type of the pipe dimension: diameter or cross section.
        /// </summary>
        PipeDimensionType DimensionType { get; set; }
    }
}
