/*
 * Holds what an Ethernet scan found at one address: the address string, the base station info read
 * there, and the protocol object for that device. The protocol is set after construction, and only
 * from within this assembly.
 */
using QuaviTra.NetStd.Communication.Protocol.Ethernet;

namespace QuaviTra.NetStd.Communication.Scan.Ethernet
{
    /// <summary>
    /// Class containing information provided by an Ethernet device.
    /// </summary>
    public class ProtocolScanResultEthernet
    {
        internal ProtocolScanResultEthernet(string baseUrl, BaseStationInfoData infoData)
        {
            BaseUrl = baseUrl;
            InfoData = infoData;
        }


        public IEthernetProtocol EthernetProtocol
        {
            get;
            internal set;
        }

        public string BaseUrl
        {
            get;
        }

        public BaseStationInfoData InfoData
        {
            get;
        }

    }
}
