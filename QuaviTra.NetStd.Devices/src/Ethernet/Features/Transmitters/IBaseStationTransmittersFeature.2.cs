/*
 * Contract for a base station feature that asynchronously returns its transmitters in a dictionary
 * keyed by string.
 */
using QuaviTra.NetStd.Communication.Protocol.Ethernet;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Ethernet.Features.Transmitters
{
    public interface IBaseStationTransmittersFeature
    {

        Task<Dictionary<string, BaseStationTransmitter>> GetTransmittersAsync();
    }
}
