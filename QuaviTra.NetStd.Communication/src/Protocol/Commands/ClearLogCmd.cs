/*
 * Builds the 0x25 request with the single data byte 0x02 and checks the reply by its second byte,
 * which must echo that 0x02. Any other value turns the result code into InvalidResult.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Parameter class for command "clear log" 0x25.
    /// </summary>
    public class ClearLogCmdParams : EECmdParamBase
    {
        /////////////////////////////////////////////////
        #region c'tors/dtor

        public ClearLogCmdParams() :
                base(0x25,
                    new byte[] { 0x02 })
        {
        }

        #endregion c'tors/dtor
        /////////////////////////////////////////////////
    }
    /// <summary>
    /// Result class for command "clear log" 0x25.
    /// </summary>
    public class ClearLogCmdResult : EECmdResultBase
    {
        /////////////////////////////////////////////////
        #region internal methods

        internal override int? CheckMinDataLength => 2;

        /// <summary>
        /// Adds no values of its own. Its only effect is a possible downgrade of Code, so a success
        /// code stands only when the echo matches.
        /// </summary>
        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            // Byte 1 of the reply holds the echoed sub-function; byte 0 is not inspected here.
            if (this.Data[1] != 0x02)
            {
                this.Code = EECmdResultCode.InvalidResult;
            }
        }

        #endregion internal methods
        /////////////////////////////////////////////////
    }
}
