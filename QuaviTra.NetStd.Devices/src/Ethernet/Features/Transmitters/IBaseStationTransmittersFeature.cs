/*
 * Contract for fetching a base station's transmitters as a dictionary keyed by transmitter serial
 * number.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using QuaviTra.NetStd.Communication.Protocol.Ethernet;

namespace QuaviTra.NetStd.Devices.Ethernet.Features.Transmitters
{
    public interface IBaseStationTransmittersFeature
    {
        Task<Dictionary<string, BaseStationTransmitter>> GetTransmittersAsync();
    }
}
