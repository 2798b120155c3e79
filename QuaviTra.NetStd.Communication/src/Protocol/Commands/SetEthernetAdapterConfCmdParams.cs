/*
 * Builds the 0x26 request that sets the MAC address of one Ethernet adapter. The nine data bytes
 * are 1, the interface number, 1, then the six MAC bytes in reverse order.
 */
using System;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class SetEthernetAdapterConfCmdParams : EECmdParamBase
    {
        ////////////////////////////////////////////////////////
        #region c'tors/dtor

        /// <summary>
        /// Create new parameter for command SetEthernetAdapterConfCmd.
        /// </summary>
        /// <param name="macID">Array with exactly 6 entries.</param>
        /// <param name="interfaceNr">Number of the Ethernet adapter to configure</param>
        public SetEthernetAdapterConfCmdParams(byte[] macID, byte interfaceNr = 0)
            : base(0x26, 
                    1, 
                    Constants.BlockingTimes.BlockingTime750ms)
        {
            // Throws for a null array or any length other than 6, before CmdData is touched.
            if (null == macID || macID.Length != 6)
                throw new ArgumentException("Array length must be 6", "macID");

            // Byte 0 is 1 as in the other 0x26 requests; byte 2 is 1 here, where
            // SetEthernetIPv4ConfCmdParams uses 2 and SetEthernetStateCmdParams uses 0.
            this.CmdData = new byte[9];
            this.CmdData[0] = 1;
            this.CmdData[1] = interfaceNr;
            this.CmdData[2] = 1;
            // The order is reversed, so macID[5] lands in byte 3 and macID[0] in byte 8.
            this.CmdData[3] = macID[5];
            this.CmdData[4] = macID[4];
            this.CmdData[5] = macID[3];
            this.CmdData[6] = macID[2];
            this.CmdData[7] = macID[1];
            this.CmdData[8] = macID[0];
        }

        #endregion c'tors/dtor
        ////////////////////////////////////////////////////////


    }
}
