using System;
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Parameter class for command "Start Update" 0xf1 with function code 0xa.
    /// </summary>
    public class SwitchBootloaderCmdParams : EECmdParamBase
    {
        /////////////////////////////////////////////////
        #region c'tors/dtor

        /// <summary>
        /// Create new parameter set for command SwitchBootloaderCmd.
        /// </summary>
        /// <param name="hwCode">Valid hardware code.</param>
        public SwitchBootloaderCmdParams(UInt16 hwCode) :
                    base(0xF1, 
                            2,
                            Constants.BlockingTimes.BlockingTime5s)
        {
            // Same layout as the start-update frame: function code 0x0A, then the 16-bit hardware
            // code at bytes 1..2, 3 bytes in all.
            this.CmdData = new byte[3];
            this.CmdData[0] = 0x0A;
            ByteConverter.CopyToArray<UInt16>(hwCode, this.CmdData, 1);
        }

        #endregion c'tors/dtor
        /////////////////////////////////////////////////
    }
}
