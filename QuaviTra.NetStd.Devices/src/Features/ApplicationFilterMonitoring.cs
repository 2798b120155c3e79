/*
 * Filter-monitoring application carrying the filter change and filter new limits shared with the
 * device.
 */
namespace QuaviTra.NetStd.Devices.Features
{
  public class ApplicationFilterMonitoring : IApplicationFilterValues
    , IDifferentialPressureApplication
  {
    public ApplicationId Id => ApplicationId.FilterMonitoring;
    public float FilterChangeValuePa { get; set; }
    public float FilterNewValuePa { get; set; }
  }
}
