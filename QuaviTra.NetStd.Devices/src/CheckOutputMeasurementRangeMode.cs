/*
 * Lists three modes for handling an output's measurement range; IOutputConfigurationBase exposes
 * one as CheckMeasurementRangeMode.
 */
namespace QuaviTra.NetStd.Devices
{
    public enum CheckOutputMeasurementRangeMode
    {
        None,
        Check,
        Warn
    }
}
