using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// EE31 command 45.<br />
    /// Gets the current configuration of an output.
    /// </summary>
    public class GetOutputConfigCmdParams : EmulationGetCmdParamMatchBase<GetOutputConfigCmdResult>
    {
        /// <param name="outputNr">Output nr</param>
        public GetOutputConfigCmdParams(byte outputNr)
            : base(45, new[] { outputNr })
        {
        }

        /// <summary>
        /// Emulated answers get a leading zero byte. GetOutputConfigCmdResult reads the mode from
        /// byte 1.
        /// </summary>
        protected override bool EmulationResponsePrependZero => true;
    }
}
