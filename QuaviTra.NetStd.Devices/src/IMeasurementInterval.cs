/*
 * Exposes a measurement interval value with a display label, a unit and the range that limits it.
 */
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices
{
    public interface IMeasurementInterval
    {
        string Label { get; }
        string Unit { get; }
        double Value { get; set; }

        Limit<double> ValueLimit { get; set; }
    }
}
