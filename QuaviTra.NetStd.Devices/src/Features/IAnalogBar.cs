/*
 * Exposes the analog bar on/off state and its limits, read and written per measurand code.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features
{
    public interface IAnalogBar
    {
        bool IsEnabled { get; set; }
        Limit<float> GetLimitForFirstLineMeasurand(MVCode code);
        void SetLimitForFirstLineMeasurand(MVCode code, Limit<float> limits);
    }
}
