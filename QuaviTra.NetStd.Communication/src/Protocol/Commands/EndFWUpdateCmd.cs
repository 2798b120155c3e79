using System;
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Parameter class for command "Start Update" 0xf1 with function code 0x5a.
    /// </summary>
    public class EndFWUpdateCmdParams : EECmdParamBase
    {
        /////////////////////////////////////////////////
        #region c'tors/dtor

        public EndFWUpdateCmdParams() :
                    base(0xF1, 
                        2,
                        Constants.BlockingTimes.BlockingTime5s, 
                        new byte[] { 0x5A })
        {
        }

        #endregion c'tors/dtor
        /////////////////////////////////////////////////
    }

    /// <summary>
    /// Result class for command "Start Update" 0xf1 with function code 0x5a.
    /// </summary>
    public class EndFWUpdateCmdResult : EECmdResultBase
    {
        /// <summary>
        /// Time in ms to wait until device is ready to reset or to reinit drivers
        /// </summary>
        public UInt16 WaitForBootMs { get; private set; }

        /// <summary>
        /// The reply holds only the 16-bit wait time.
        /// </summary>
        internal override int? CheckMinDataLength => 2;

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            // The caller waits this long before resetting or reinitialising drivers; a value of
            // 1500 means 1.5 s.
            this.WaitForBootMs = this.Data.ToUInt16(0, reverseByteOrder);
        }
    }
}
