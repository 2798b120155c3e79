using System;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// A generic base class for all "get command" parameter classes. It defines the type of the associated result
    /// class. In future certain new protocols could be compatible to ee31-based commands if TResult is
    /// a descendant of EECmdResultBase.
    /// </summary>
    /// <typeparam name="TResult">The type of the associated command result class</typeparam>
    public class EECmdParamBase<TResult> : EECmdParamBase
        where TResult : EECmdResultBase, new()
    {
        /// <summary>
        /// Initializes an instance of EECmdParamBase
        /// </summary>
        /// <param name="cmd">Command ID</param>
        /// <param name="cmdData">Payload of the command</param>
        public EECmdParamBase(byte cmd, byte[] cmdData = null)
            : base(cmd, cmdData)
        {
        }

        /// <summary>
        /// Initializes an instance of EECmdParamBase
        /// </summary>
        /// <param name="cmd">Command ID</param>
        /// <param name="cmdTries">Number of request attempts</param>
        /// <param name="cmdData">Payload of the command</param>
        internal EECmdParamBase(byte cmd, int cmdTries, byte[] cmdData = null)
            : base(cmd, cmdTries, cmdData)
        {
        }

        /// <summary>
        /// Initializes an instance of EECmdParamBase
        /// </summary>
        /// <param name="cmd">Command ID</param>
        /// <param name="cmdTries">Number of request attempts</param>
        /// <param name="cmdTimeoutMs">Timeout in milliseconds</param>
        /// <param name="cmdData">Payload of the command</param>
        internal EECmdParamBase(byte cmd, int cmdTries, int cmdTimeoutMs, byte[] cmdData = null)
            : base(cmd, cmdTries, cmdTimeoutMs, cmdData)
        {
        }

        /// <summary>
        /// Initializes an instance of EECmdParamBase
        /// </summary>
        /// <param name="cmd">Command ID</param>
        /// <param name="cmdAddr">Command address</param>
        /// <param name="cmdTries">Number of request attempts</param>
        /// <param name="cmdTimeoutMs">Timeout in milliseconds</param>
        /// <param name="cmdData">Payload of the command</param>
        internal EECmdParamBase(Byte cmd, UInt16? cmdAddr, Int32? cmdTries, Int32? cmdTimeoutMs, byte[] cmdData = null)
            : base(cmd, cmdAddr, cmdTries, cmdTimeoutMs, cmdData)
        {
        }
    }

}
