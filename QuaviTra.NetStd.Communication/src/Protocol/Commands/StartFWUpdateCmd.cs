using System;
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Parameter class for command "Start Update" 0xf1 with function code 0x1e.
    /// </summary>
    public class StartFWUpdateCmdParams : EECmdParamBase
    {
        /////////////////////////////////////////////////
        #region c'tors/dtor

        /// <summary>
        /// Create new parameter set for command StartFWUpdateCmd.
        /// </summary>
        /// <param name="hwCode">Valid hardware code.</param>
        public StartFWUpdateCmdParams(UInt16 hwCode) :
                    base(0xF1, 
                        2,
                        Constants.BlockingTimes.BlockingTime5s)
        {
            // Function code 0x1E followed by the 16-bit hardware code at bytes 1..2.
            this.CmdData = new byte[3];
            this.CmdData[0] = 0x1E;
            ByteConverter.CopyToArray<UInt16>(hwCode, this.CmdData, 1);
        }

        #endregion c'tors/dtor
        /////////////////////////////////////////////////
    }

    /// <summary>
    /// Result class for command "Start Update" 0xf1 with function code 0x1e.
    /// </summary>
    public class StartFWUpdateCmdResult : EECmdResultBase
    {
        /// <summary>
        /// The maximum block size the device can accept, when updating the firmware.
        /// </summary>
        public UInt16 MaxBlockSize { get; private set; }

        internal override int? CheckMinDataLength => 2;

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            // Blocks passed to UploadBlockCmdParams should not exceed this size; a reply of 256
            // means firmware goes out in blocks of at most 256 bytes.
            this.MaxBlockSize = this.Data.ToUInt16(0, reverseByteOrder);
        }
    }
}
