using System;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Shares command 0x26 with the other Ethernet setters; value 2 in byte 2 selects the IPv4
    /// configuration.
    /// </summary>
    public class SetEthernetIPv4ConfCmdParams : EECmdParamBase
    {
        /////////////////////////////////////////////////
        #region c'tors/dtor

        /// <summary>
        /// Create parameter for command SetEthernetAdapterConfCmd
        /// to configure the IP v4 interface of an Ethernet interface card.
        /// </summary>
        /// <param name="dynamicIp">True to enalbe an DHCP request (TCP).</param>
        /// <param name="ipv4">Static IPv4 adress if not <paramref name="dynamicIp"/>.</param>
        /// <param name="subnetMask">Subnetmask to be configured.</param>
        /// <param name="gateway">Gateway to be configured.</param>
        /// <param name="dns">DNS to be configured.</param>
        /// <param name="interfaceNr">Number of the Ethernet adapter to configure</param>
        public SetEthernetIPv4ConfCmdParams(bool dynamicIp,
                                            byte[] ipv4,
                                            byte[] subnetMask,
                                            byte[] gateway,
                                            byte[] dns,
                                            byte interfaceNr = 0)
            : base(0x26,
                    1,
                    Constants.BlockingTimes.BlockingTime750ms)
        {
            // All four addresses are required and checked even when dynamicIp is set, since every
            // field has a fixed place in the frame.
            if (null == ipv4 || ipv4.Length != 4)
                throw new ArgumentException("Array length must be 4", "ipv4");
            if (null == subnetMask || subnetMask.Length != 4)
                throw new ArgumentException("Array length must be 4", "subnetMask");
            if (null == gateway || gateway.Length != 4)
                throw new ArgumentException("Array length must be 4", "gateway");
            if (null == dns || dns.Length != 4)
                throw new ArgumentException("Array length must be 4", "dns");

            // Layout: 4 header bytes, then address, subnet mask, gateway and DNS at 4 bytes each,
            // so 4 + 4*4 = 20.
            this.CmdData = new byte[20];
            this.CmdData[0] = 1;
            this.CmdData[1] = interfaceNr;
            this.CmdData[2] = 2;
            this.CmdData[3] = (byte)(dynamicIp ? 0x01 : 0x00);
            Array.Copy(ipv4, 0, this.CmdData, 4, 4);
            Array.Copy(subnetMask, 0, this.CmdData, 8, 4);
            Array.Copy(gateway, 0, this.CmdData, 12, 4);
            Array.Copy(dns, 0, this.CmdData, 16, 4);
        }

        #endregion c'tors/dtor
        /////////////////////////////////////////////////



    }
}
