/*
 * Switches a sensor between single-shot and continuous measurement, checks either mode, and
 * triggers single shots, optionally waiting for new data.
 */
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.MCP2221.Features.MeasurementModes
{
    public interface IMeasurementModesFeature
    {
        Task SetSingleShotMeasurement();
        Task SetContinuousMeasurement();
        Task<bool> IsCurrentModeSingleShot();
        Task<bool> IsCurrentModeContinuous();
        Task<bool> AreNewSingleShotDataAvailableAsync();
        Task TriggerNewSingleShotMeasurement(bool waitForData);
    }
}
