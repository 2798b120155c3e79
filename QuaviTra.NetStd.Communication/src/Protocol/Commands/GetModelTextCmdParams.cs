namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// EE31 command 49.<br />
    /// Reads the non-volatile model text from device.
    /// </summary>
    public class GetModelTextCmdParams : EECmdParamBase
    {
        /// <summary>
        /// Initializes sending one value
        /// </summary>
        public GetModelTextCmdParams()
            : base(49)
        {
        }
    }
}
