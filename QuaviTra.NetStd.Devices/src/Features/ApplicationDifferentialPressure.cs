/*
 * Differential-pressure application with no parameters beyond its Id.
 */
namespace QuaviTra.NetStd.Devices.Features
{
  public class ApplicationDifferentialPressure : IDifferentialPressureApplication
  {
    public ApplicationId Id => ApplicationId.DifferentialPressure;
  }
}
