/*
 * Contract for fetching a base station's probes as a dictionary keyed by the probe's serial
 * number.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using QuaviTra.NetStd.Communication.Protocol.Ethernet;

namespace QuaviTra.NetStd.Devices.Ethernet.Features.Probes
{
    public interface IBaseStationProbesFeature
    {
        Task<Dictionary<string, BaseStationProbe>> GetProbesAsync();
    }
}
