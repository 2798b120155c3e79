/*
 * Contract for reading transmitters together with their attached probes from a base station.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Ethernet.Features.ConnectedDevices
{
    public interface IBaseStationConnectedDevicesFeature
    {
        Task<IEnumerable<ConnectedTransmitter>> GetConnectedDevicesAsync();
    }
}
