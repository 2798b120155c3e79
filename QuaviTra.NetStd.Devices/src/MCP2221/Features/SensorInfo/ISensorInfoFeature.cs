/*
 * Reads sensor information asynchronously as one SensorInfoData result.
 */
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.MCP2221.Features.SensorInfo
{
    public interface ISensorInfoFeature
    {
        Task<SensorInfoData> GetSensorInfoAsync();
    }
}
