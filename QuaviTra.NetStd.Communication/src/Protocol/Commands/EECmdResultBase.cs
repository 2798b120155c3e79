using System;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// A generic base class for all result properties. If no specific result is returned
    /// by a command EECmdResultBase is returned.
    /// </summary>
    public class EECmdResultBase : IEECommandResult
    {
        /// <summary>
        /// Gets the result code for the command.
        /// </summary>
        public EECmdResultCode Code { get; internal set; }

        /// <summary>
        /// Gets the data buffer containing the command result
        /// </summary>
        public Byte[] Data { get; internal set; }

        /// <summary>
        /// Gets the minimum allowed data length for the type. If null no check is performed.
        /// </summary>
        internal virtual int? CheckMinDataLength => null;

        /// <summary>
        /// Called after receiving the response from the device. Derivered classes can overwrite
        /// this method to interpret the result values.
        /// </summary>
        /// <param name="reverseByteOrder">Reverse byte order when set.</param>
        /// <param name="cmdConv">Command converters</param>
        /// <param name="cmdParams">parameters passed to the command</param>
        internal virtual void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv,
            IEECommandParameter cmdParams)
        {
        }
    }
}
