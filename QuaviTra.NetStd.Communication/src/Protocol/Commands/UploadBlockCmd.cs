using QuaviTra.DataTypeConverter;
using QuaviTra.NetStd.Crc;
using System;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Command implementation class for command "upload block" 0xf1 with function code 0x32.
    /// </summary>
	internal class UploadBlockCmd : EECmdBase<UploadBlockCmdParams, EECmdResultBase>
    {
        /// <summary>
        /// Execute command with raw block datas.
        /// </summary>
        protected override async Task<EECmdResultBase> DoExecuteAsync(IEECommProtocol protocol, UploadBlockCmdParams parameter)
        {
            // Sends the 10-byte header from CmdData followed by the raw block bytes.
            return await this.ExecuteWithDataAsync(protocol, parameter, parameter.BlockData);
        }
    }

    /// <summary>
    /// Parameter class for command "upload block" 0xf1 with function code 0x32.
    /// </summary>
    public class UploadBlockCmdParams : EECmdParamBase
    {
        /////////////////////////////////////////////////
        #region c'tors/dtor

        /// <summary>
        /// Create new parameter set for command UploadBlockCmd.
        /// </summary>
        /// <param name="memID">Memory type of the block to be uploaded.</param>
        /// <param name="startAddr">Start addrress of the block in the device memory.</param>
        /// <param name="blockData">Datas of the block, the CRC will be generated.</param>
        public UploadBlockCmdParams(byte memID, uint startAddr, byte[] blockData) :
                    base(0xF1, 
                            2,
                            Constants.BlockingTimes.BlockingTime5s)
        {
            // Header layout: 0x32, memory ID, 4-byte start address at 2, 16-bit block length at 6,
            // CRC16 Modbus of the block at 8.
            this.CmdData = new byte[10]; // AvoidAlloc:: sub class of this base class
            this.CmdData[0] = 0x32;
            this.CmdData[1] = memID;
            ByteConverter.CopyToArray(startAddr, this.CmdData, 2);
            // The length field is 16-bit, so a block must stay below 65536 bytes; a null block
            // throws here.
            ByteConverter.CopyToArray((UInt16)blockData.Length, this.CmdData, 6);
            ByteConverter.CopyToArray(Crc16Modbus.Get(blockData), this.CmdData, 8);
            // The block is copied so later changes to the caller's array cannot drift from the
            // length and CRC already in the header.
            this.BlockData = new byte[blockData.Length];
            blockData.CopyTo(this.BlockData, 0);
        }

        #endregion c'tors/dtor
        /////////////////////////////////////////////////
        #region internal properties/indexer

        internal byte[] BlockData { get; private set; }

        #endregion internal properties/indexer
        /////////////////////////////////////////////////
    }
}
