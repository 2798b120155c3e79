/*
 * Probe feature that returns the base station's probes keyed by probe serial number, forwarding to
 * the Probes command with its protocol and base URL.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using QuaviTra.NetStd.Communication.Protocol.Ethernet;
using QuaviTra.NetStd.Communication.Protocol.Ethernet.Commands;

namespace QuaviTra.NetStd.Devices.Ethernet.Features.Probes
{
    public class BaseStationProbesFeature : BaseStationFeatureBase,
                                            IBaseStationProbesFeature
    {
        public BaseStationProbesFeature(IEthernetProtocol ethernetProtocol,
                                        string baseUrl) : base(ethernetProtocol, baseUrl)
        {
        }

        /// <summary>
        /// Adds no processing of its own: whatever the command returns is passed through unchanged.
        /// </summary>
        public async Task<Dictionary<string, BaseStationProbe>> GetProbesAsync()
        {
            return await Communication.Protocol.Ethernet.Commands.Probes.GetProbesAsync(EthernetProtocol, BaseUrl);
        }
    }
}
