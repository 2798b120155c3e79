using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Selector 0 in byte 2 sets the interface state; combined flags go out as one 32-bit value.
    /// </summary>
    public class SetEthernetStateCmdParams : EECmdParamBase
    {
        ////////////////////////////////////////////////////////
        #region c'tors/dtor

        /// <summary>
        /// Create parameter for command SetEthernetStateCmd.
        /// </summary>
        /// <param name="state">Values of this parameter are allowed to be added like flags.</param>
        /// <param name="interfaceNr">Number of the Ethernet adapter to configure</param>
        public SetEthernetStateCmdParams(EthernetState state, byte interfaceNr = 0)
            : base(0x26,
                    1,
                    Constants.BlockingTimes.BlockingTime750ms)
        {
            // Three header bytes plus the 4-byte state value give 7 bytes.
            this.CmdData = new byte[7];
            this.CmdData[0] = 1;
            this.CmdData[1] = interfaceNr;
            this.CmdData[2] = 0;
            ByteConverter.CopyToArray<uint>((uint)state, this.CmdData, 3);
        }

        #endregion c'tors/dtor
        ////////////////////////////////////////////////////////

    }
}
