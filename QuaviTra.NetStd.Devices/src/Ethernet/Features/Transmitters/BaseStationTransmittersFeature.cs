/*
 * Transmitter feature that returns the base station's transmitters keyed by serial number,
 * forwarding to the Transmitters command with the protocol and base URL from its base class.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuaviTra.NetStd.Communication.Protocol.Ethernet;
using QuaviTra.NetStd.Communication.Protocol.Ethernet.Commands;

namespace QuaviTra.NetStd.Devices.Ethernet.Features.Transmitters
{
    public class BaseStationTransmittersFeature : BaseStationFeatureBase,
                                                  IBaseStationTransmittersFeature
    {
        public BaseStationTransmittersFeature(IEthernetProtocol ethernetProtocol,
                                              string baseUrl) : base(ethernetProtocol, baseUrl)
        {
        }

        /// <summary>
        /// Returns the command's dictionary unchanged; GetConnectedDevicesAsync calls the same
        /// command directly rather than through this feature.
        /// </summary>
        public async Task<Dictionary<string, BaseStationTransmitter>> GetTransmittersAsync()
        {
            return await Communication.Protocol.Ethernet.Commands.Transmitters.GetTransmittersAsync(EthernetProtocol, BaseUrl);
        }
    }
}
