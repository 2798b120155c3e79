/*
 * Shared base for base-station features, holding the protocol and base URL that each derived
 * feature passes to its Ethernet commands; both are fixed at construction.
 */
using QuaviTra.NetStd.Communication.Protocol.Ethernet;

namespace QuaviTra.NetStd.Devices.Ethernet.Features
{
    public abstract class BaseStationFeatureBase
    {
        public BaseStationFeatureBase(IEthernetProtocol ethernetProtocol,
                                      string baseUrl)
        {
            this.EthernetProtocol = ethernetProtocol;
            this.BaseUrl          = baseUrl;
        }

        public IEthernetProtocol EthernetProtocol
        {
            get;
        }

        public string BaseUrl
        {
            get;
        }
    }
}
