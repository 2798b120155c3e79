namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// EE31 command 43.<br />
    /// Reads or writes the Model Code in EE31 non-volatile memory.
    /// </summary>
    public class GetModelCodeCmdParams : EECmdParamBase
    {
        /// <summary>
        /// Initializes sending one value
        /// </summary>
        public GetModelCodeCmdParams()
            : base(43, new byte[] { 0x00 })
        {
        }
    }
}
