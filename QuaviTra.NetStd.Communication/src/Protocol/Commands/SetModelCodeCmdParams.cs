using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// EE31 command 43.<br />
    /// Reads or writes the Model Code in EE31 non-volatile memory.
    /// </summary>
    public class SetModelCodeCmdParams : EECmdParamBase
    {
        /// <summary>
        /// Initializes sending one value
        /// </summary>
        public SetModelCodeCmdParams(ushort modelCode)
            : base(43)
        {
            // Sub-function 0x01 selects writing, while the get command sends 0x00. It is followed
            // by the 2-byte model code.
            this.CmdData = new byte[3];
            this.CmdData[0] = 0x01;
            ByteConverter.CopyToArray(modelCode, this.CmdData, 1);
        }
    }
}
