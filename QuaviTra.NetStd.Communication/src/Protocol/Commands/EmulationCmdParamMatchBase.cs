/*
 * Adds payload matching to a command parameter, so an emulator can tell whether an incoming
 * request targets this command. IsMatching compares the leading bytes of the request payload with
 * this object's own CmdData, using a length and an offset that derived classes can override.
 */
using System;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class EmulationCmdParamMatchBase<TResult> : EECmdParamBase<TResult>, IEmulationCommandMatch
        where TResult : EECmdResultBase, new()
    {
        public EmulationCmdParamMatchBase(byte cmd, byte[] cmdData = null)
            : base(cmd, cmdData)
        {
        }
        internal EmulationCmdParamMatchBase(byte cmd, int cmdTries, byte[] cmdData = null)
            : base(cmd, cmdTries, cmdData)
        {
        }
        internal EmulationCmdParamMatchBase(byte cmd, int cmdTries, int cmdTimeoutMs, byte[] cmdData = null)
            : base(cmd, cmdTries, cmdTimeoutMs, cmdData)
        {
        }
        internal EmulationCmdParamMatchBase(Byte cmd, UInt16? cmdAddr, Int32? cmdTries, Int32? cmdTimeoutMs, byte[] cmdData = null)
            : base(cmd, cmdAddr, cmdTries, cmdTimeoutMs, cmdData)
        {
        }

        /// <summary>
        /// By default only the first payload byte is compared, e.g. CmdData [3, 9] matches payload
        /// [3, 1] but not [4, 9].
        /// </summary>
        protected virtual int LengthToMatchEmulationCmd => 1;

        protected virtual int OffsetToMatchEmulationCmd => 0;

        public virtual bool IsMatching(byte[] cmdPayload)
        {
            return IsSameCmd(CmdData, cmdPayload, LengthToMatchEmulationCmd, OffsetToMatchEmulationCmd);
        }

        protected virtual bool IsSameCmd(byte[] cmdData, byte[] cmdPayload, int nrToCompare, int compareOffset)
        {
            if (nrToCompare == 0)
                return true;
            if (cmdPayload.Length < nrToCompare)
                return false;
            if (cmdData.Length < nrToCompare)
                return false;

            // Indices from compareOffset up to nrToCompare - 1 are compared, so the offset skips
            // leading bytes rather than moving the compared window; both arrays were checked above
            // to hold at least nrToCompare bytes.
            for (int i = compareOffset; i < nrToCompare; i++)
            {
                if (cmdPayload[i] != cmdData[i])
                    return false;
            }
            return true;
        }
    }
}
