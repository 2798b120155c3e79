/*
 * Lets a get command be emulated by answering from the payload its paired set command last stored.
 * The explicit interface member forwards to an overridable method, which drops the first
 * EmulationResponseCmdDataOffset bytes of the set command's CmdData and optionally prepends a zero
 * byte.
 */
using System;
using System.Linq;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class EmulationGetCmdParamMatchBase<TResult> : EmulationCmdParamMatchBase<TResult>, IEmulationGetCommand
        where TResult : EECmdResultBase, new()
    {
        public EmulationGetCmdParamMatchBase(byte cmd, byte[] cmdData = null)
            : base(cmd, cmdData)
        {
        }
        internal EmulationGetCmdParamMatchBase(byte cmd, int cmdTries, byte[] cmdData = null)
            : base(cmd, cmdTries, cmdData)
        {
        }
        internal EmulationGetCmdParamMatchBase(byte cmd, int cmdTries, int cmdTimeoutMs, byte[] cmdData = null)
            : base(cmd, cmdTries, cmdTimeoutMs, cmdData)
        {
        }
        internal EmulationGetCmdParamMatchBase(Byte cmd, UInt16? cmdAddr, Int32? cmdTries, Int32? cmdTimeoutMs, byte[] cmdData = null)
            : base(cmd, cmdAddr, cmdTries, cmdTimeoutMs, cmdData)
        {
        }

        /// <summary>
        /// The default skips one leading byte of the stored set data.
        /// </summary>
        protected virtual int EmulationResponseCmdDataOffset => 1;

        protected virtual bool EmulationResponsePrependZero => false;

        EmulationResponse IEmulationGetCommand.GetEmulationResponsePayload(byte[] cmdPayload, IEmulationSetCommand setCommand) => GetEmulationResponsePayload(cmdPayload, setCommand);

        internal virtual EmulationResponse GetEmulationResponsePayload(byte[] cmdPayload, IEmulationSetCommand setCommand)
        {
            // Example with stored set data [5, 10, 20] and offset 1: with the zero prepended the
            // reply is [0, 10, 20], otherwise it is [10, 20]; the request payload itself is not
            // used here.
            if (EmulationResponsePrependZero)
            {
                // 0, Daten von Byte 1 bis zum Ende der vorangegangenen Set-Payload
                var data = new byte[1 + setCommand.CmdData.Length - EmulationResponseCmdDataOffset];
                data[0] = 0;
                Array.Copy(setCommand.CmdData, EmulationResponseCmdDataOffset, data, 1, setCommand.CmdData.Length - EmulationResponseCmdDataOffset);

                return EmulationResponse.Ok(data);
            }
            else
            {
                return EmulationResponse.Ok(setCommand.CmdData.Skip(EmulationResponseCmdDataOffset).ToArray());
            }
        }
    }
}
