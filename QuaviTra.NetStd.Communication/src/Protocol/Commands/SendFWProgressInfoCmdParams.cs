using System;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Parameter class for command "Start Update" 0xf1 with function code 0x64.
    /// </summary>
    public class SendFWProgressInfoCmdParams : EECmdParamBase
    {
        /////////////////////////////////////////////////
        #region c'tors/dtor

        /// <summary>
        /// Create new parameter set for command SendFWProgressInfoCmd.
        /// </summary>
        /// <param name="payload">Payload for device, can be null or an array.</param>
        public SendFWProgressInfoCmdParams(byte[] payload) :
                    base(0xF1, 
                            2,
                            Constants.BlockingTimes.BlockingTime5s)
        {
            // A null payload is treated as empty, leaving only function code 0x64 in the frame.
            payload = payload ?? new byte[0];
            // Function code first, payload from byte 1 on; a 5-byte payload gives 6 bytes.
            this.CmdData = new byte[1 + payload.Length];
            this.CmdData[0] = 0x64;
            Array.Copy(payload, 0, this.CmdData, 1, payload.Length);
        }

        #endregion c'tors/dtor
        /////////////////////////////////////////////////
    }
}
