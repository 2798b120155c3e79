namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// EE31 command 58.<br />
    /// Writes the non-volatile model text from the device.
    /// </summary>
    public class SetModelTextCmdParams : EECmdParamBase
    {
        /// <summary>
        /// Initializes empty model text
        /// </summary>
        public SetModelTextCmdParams()
            : base(58)
        {
        }

        /// <summary>
        /// Initializes sending one value
        /// </summary>
        /// <param name="modelText">Model text</param>
        public SetModelTextCmdParams(string modelText)
            : base(58, StringHelper.StringToByteArray(modelText))
        {
        }
    }
}
