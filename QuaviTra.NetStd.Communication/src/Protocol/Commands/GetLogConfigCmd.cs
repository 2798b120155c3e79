/*
 * Requests the logging configuration with 0x25 and sub-function 0x00. The reply's sample rate is
 * taken from a 32-bit field after the sub-function is confirmed.
 */
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Parameter class for command "get log config" 0x25.
    /// </summary>
    public class GetLogConfigCmdParams : EECmdParamBase
    {
        /////////////////////////////////////////////////
        #region c'tors/dtor

        public GetLogConfigCmdParams() : base(0x25, new byte[] { 0x00 })
        {
        }

        #endregion c'tors/dtor
        /////////////////////////////////////////////////
    }
    /// <summary>
    /// Result class for command "get log config" 0x25.
    /// </summary>
    public class GetLogConfigCmdResult : EECmdResultBase
    {
        /////////////////////////////////////////////////
        #region public properties/indexer

        public uint SampleRateSec { get; private set; }

        #endregion public properties/indexer
        /////////////////////////////////////////////////
        #region internal methods

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            // This check replaces a declared minimum length. Byte 1 must echo sub-function 0x00
            // and bytes 2 to 5 hold the rate, so 6 bytes is the least accepted.
            if (this.Data.Length < 6 || this.Data[1] != 0x00)
            {
                this.Code = EECmdResultCode.InvalidResult;
                // Returning early leaves SampleRateSec at 0 for a rejected reply.
                return;
            }
            // Bytes 2 to 5 are read as an unsigned 32-bit value in the byte order selected by
            // reverseByteOrder.
            this.SampleRateSec = this.Data.ToUInt32(2, reverseByteOrder);
        }

        #endregion internal methods
        /////////////////////////////////////////////////
    }
}
