/*
 * Sets the logging sample rate with 0x25: sub-function 0x01 followed by the rate as a 32-bit
 * value. The reply is accepted only if its byte 1 echoes 0x01.
 */
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Parameter class for command "set log config" 0x25.
    /// </summary>
    public class SetLogConfigCmdParams : EECmdParamBase
    {
        /////////////////////////////////////////////////
        #region c'tors/dtor

        public SetLogConfigCmdParams(uint sampleRateSec) : base(0x25)
        {
            // One sub-function byte plus four rate bytes; a rate of 60 seconds becomes 0x01
            // followed by the four bytes of 60.
            this.CmdData = new byte[1 + 4]; // AvoidAlloc:: command not externally parameterized
            this.CmdData[0] = 0x01;
            // Uses CopyToArray's default byte order.
            ByteConverter.CopyToArray(sampleRateSec, this.CmdData, 1);
        }

        #endregion c'tors/dtor
        /////////////////////////////////////////////////
    }
    /// <summary>
    /// Result class for command "set log config" 0x25.
    /// </summary>
    public class SetLogConfigCmdResult : EECmdResultBase
    {
        /////////////////////////////////////////////////
        #region internal methods

        internal override int? CheckMinDataLength => 2;

        /// <summary>
        /// The reply carries no value to keep, so the echo check is the whole validation.
        /// GetLogConfigCmdResult reads the rate back.
        /// </summary>
        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            if (this.Data[1] != 0x01)
            {
                this.Code = EECmdResultCode.InvalidResult;
            }
        }

        #endregion internal methods
        /////////////////////////////////////////////////
    }
}
