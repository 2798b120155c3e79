/*
 * Level-indicator application whose only parameter is the medium density.
 */
namespace QuaviTra.NetStd.Devices.Features
{
  public class ApplicationLevelIndicator : IApplicationMediumDensity
    , IDifferentialPressureApplication
  {
    public ApplicationId Id => ApplicationId.LevelIndicator;
    public float MediumDensity { get; set; }
  }
}
