/*
 * Requests log statistics with 0x25 and sub-function 0x0A. It decodes the reply's two counters and
 * two timestamps, which are sent as seconds since the Unix epoch and are turned into UTC DateTime
 * values.
 */
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Parameter class for command "get log stats" 0x25.
    /// </summary>
    public class GetLogStatsCmdParams : EECmdParamBase
    {
        /////////////////////////////////////////////////
        #region c'tors/dtor

        public GetLogStatsCmdParams() :
                    base(0x25,
                        new byte[] { 0x0A })
        {
        }

        #endregion c'tors/dtor
        /////////////////////////////////////////////////
    }
    /// <summary>
    /// Result class for command "get log stats" 0x25.
    /// </summary>
    public class GetLogStatsCmdResult : EECmdResultBase
    {
        /////////////////////////////////////////////////
        #region public properties/indexer

        public uint SamplesAvailable { get; private set; }
        public uint SamplesMax { get; private set; }
        public System.DateTime OldestSample { get; private set; }
        public System.DateTime YoungestSample { get; private set; }

        #endregion public properties/indexer
        /////////////////////////////////////////////////
        #region internal methods

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            // Requires 18 bytes: a leading byte, the echoed sub-function 0x0A at byte 1, then four
            // 32-bit fields at offsets 2, 6, 10 and 14.
            if (this.Data.Length < 18 || this.Data[1] != 0x0A)
            {
                this.Code = EECmdResultCode.InvalidResult;
                // Returning early leaves both counters at 0 and both timestamps at
                // DateTime.MinValue.
                return;
            }
            this.SamplesAvailable = this.Data.ToUInt32(2, reverseByteOrder);
            this.SamplesMax = this.Data.ToUInt32(6, reverseByteOrder);
            // The field holds seconds since the Unix epoch. A value of 86400 gives one day after
            // the epoch, with Kind set to Utc.
            uint secondsSince1970 = this.Data.ToUInt32(10, reverseByteOrder);
            this.OldestSample = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            this.OldestSample = this.OldestSample.AddSeconds(secondsSince1970);
            // The same variable is reused for the second timestamp at offset 14, which is
            // converted the same way.
            secondsSince1970 = this.Data.ToUInt32(14, reverseByteOrder);
            this.YoungestSample = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            this.YoungestSample = this.YoungestSample.AddSeconds(secondsSince1970);
        }

        #endregion internal methods
        /////////////////////////////////////////////////
    }
}
