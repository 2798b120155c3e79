/*
 * Lets a set command be emulated by storing an incoming request payload in its own CmdData, where
 * a paired get command later reads it; requests that fail IsMatching are rejected with
 * Invalid_Parameter.
 */
using System;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class EmulationSetCmdParamMatchBase<TResult> : EmulationCmdParamMatchBase<TResult>, IEmulationSetCommand
        where TResult : EECmdResultBase, new()
    {
        public EmulationSetCmdParamMatchBase(byte cmd, byte[] cmdData = null)
            : base(cmd, cmdData)
        {
        }
        internal EmulationSetCmdParamMatchBase(byte cmd, int cmdTries, byte[] cmdData = null)
            : base(cmd, cmdTries, cmdData)
        {
        }
        internal EmulationSetCmdParamMatchBase(byte cmd, int cmdTries, int cmdTimeoutMs, byte[] cmdData = null)
            : base(cmd, cmdTries, cmdTimeoutMs, cmdData)
        {
        }
        internal EmulationSetCmdParamMatchBase(Byte cmd, UInt16? cmdAddr, Int32? cmdTries, Int32? cmdTimeoutMs, byte[] cmdData = null)
            : base(cmd, cmdAddr, cmdTries, cmdTimeoutMs, cmdData)
        {
        }

        /// <summary>
        /// When false, the existing CmdData buffer keeps its size and only that many bytes are
        /// taken from the payload.
        /// </summary>
        protected virtual bool ReAllocateEmulationCmdDataForPayload => false;

        EE31NAKError IEmulationSetCommand.SetEmulationCmdPayload(byte[] cmdPayload) => SetEmulationCmdPayload(cmdPayload);

        protected virtual EE31NAKError SetEmulationCmdPayload(byte[] cmdPayload)
        {
            if (!IsMatching(cmdPayload))
            {
                return EE31NAKError.Invalid_Parameter;
            }

            if (ReAllocateEmulationCmdDataForPayload)
            {
                // Resizing to the payload length stores the whole request, e.g. a 5-byte payload
                // replaces a 3-byte CmdData.
                CmdData = new byte[cmdPayload.Length];
            }
            Array.Copy(cmdPayload, CmdData, CmdData.Length);
            return EE31NAKError.None;
        }
    }
}
