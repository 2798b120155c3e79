/*
 * Volume-flow application holding the k-factor, medium density and standard-conditions parameters.
 */
namespace QuaviTra.NetStd.Devices.Features
{
  public class ApplicationVolumeFlowRate : IApplicationKFactor
    , IApplicationMediumDensityWithStdConditions
    , IApplicationMediumDensity
    , IDifferentialPressureApplication
  {
    public ApplicationId Id => ApplicationId.VolumeFlowRate;

    public float KFactor { get; set; }
    public float MediumDensity { get; set; }
    public bool StandardConditions { get; set; }
    /// <summary>
    /// Internal setter. It supplies the density that is used whenever StandardConditions is true.
    /// </summary>
    public float StandardMediumDensity { get; internal set; }
  }
}
