/*
 * Contract for a base station feature that asynchronously returns its probes in a dictionary keyed
 * by string.
 */
using QuaviTra.NetStd.Communication.Protocol.Ethernet;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Ethernet.Features.Probes
{
    public interface IBaseStationProbesFeature
    {
        Task<Dictionary<string, BaseStationProbe>> GetProbesAsync();
    }
}
