/*
 * Air-velocity application combining the k-factor, medium density, standard-conditions flag and
 * cross-section area parameters.
 */
namespace QuaviTra.NetStd.Devices.Features
{
  public class ApplicationAirVelocity : IApplicationKFactor
    , IApplicationMediumDensityWithStdConditions
    , IApplicationMediumDensity
    , IApplicationAreaCrossSection
    , IDifferentialPressureApplication
  {
    public ApplicationId Id => ApplicationId.AirVelocity;

    public float KFactor { get; set; }
    public bool StandardConditions { get; set; }
    /// <summary>
    /// Settable only inside the assembly. The device's medium density is compared against it to
    /// decide StandardConditions.
    /// </summary>
    public float StandardMediumDensity { get; internal set; }
    public float MediumDensity { get; set; }
    public float AreaCrossSectionM2 { get; set; }
  }
}
