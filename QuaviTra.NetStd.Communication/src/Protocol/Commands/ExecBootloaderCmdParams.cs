using System;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Parameter class for command "Start Update" 0xf1 with function code 0x28.
    /// </summary>
    public class ExecBootloaderCmdParams : EECmdParamBase
    {
        /////////////////////////////////////////////////
        #region c'tors/dtor

        /// <summary>
        /// Create new parameter set for command ExecBootloaderCmd.
        /// </summary>
        /// <param name="payload">Payload for device, can be null or an array.</param>
        public ExecBootloaderCmdParams(byte[] payload) :
                    base(0xF1, 
                            2,
                            Constants.BlockingTimes.BlockingTime5s)
        {
            // A null payload is treated as empty, so the frame then holds only function code 0x28.
            payload = payload ?? new byte[0];
            // One byte for the function code plus the payload; a 3-byte payload gives 4 bytes.
            this.CmdData = new byte[1 + payload.Length];
            this.CmdData[0] = 0x28;
            Array.Copy(payload, 0, this.CmdData, 1, payload.Length);
        }

        #endregion c'tors/dtor
        /////////////////////////////////////////////////
    }
}
