using QuaviTra.Measurement;
using QuaviTra.NetStd.FastIOW;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// EE31 command 116.<br />
    /// Indicates if the last command was executed.<br />
    /// </summary>
    public class LastCommandDoneCmdParams : EECmdParamBase, IEmulationSetCommand, IEmulationCommand
    {
        /// <summary>
        /// Initializes sending one value
        /// </summary>
        public LastCommandDoneCmdParams()
            : base(116)
        {
        }

        /// <summary>
        /// Answers every payload with Command_Unsupported, so this instance never accepts a set
        /// through emulation.
        /// </summary>
        public EE31NAKError SetEmulationCmdPayload(byte[] cmdPayload)
        {
            // description of emulation: to be set directly on IEmulationEE31 because non-default return values
            // can only be obtained by emulation, but not from instance of the class.
            return EE31NAKError.Command_Unsupported;
        }
    }
}
