/*
 * Decodes the 0x64 reply into a major, minor and revision version. For replies of 8 bytes or more
 * it also reads a build number and a release-state byte, and IsProduction is derived from that
 * byte.
 */
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Result class for command get firmware revision 0x64.
    /// </summary>
    public class GetFirmwareRevCmdResult : EECmdResultBase
    {
        /////////////////////////////////////////////////
        #region public properties/indexer

        public uint? BuildNumber { get; private set; }
        public byte? ReleaseState { get; private set; }
        /// <summary>
        /// Null when the reply had no release-state byte; otherwise true only for the value 0x50.
        /// </summary>
        public bool? IsProduction => (this.ReleaseState == null) ? null : (this.ReleaseState == 0x50 ? true : false);

        public byte Major { get; private set; }
        public byte Minor { get; private set; }
        public byte Revision { get; private set; }

        #endregion public properties/indexer
        /////////////////////////////////////////////////
        #region private methods

        internal override int? CheckMinDataLength => 3;

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            Major = this.Data[0];
            Minor = 0;
            // Minor and Revision fall back to 0 when the reply is shorter, so a one-byte reply 5
            // reads as 5.0.0.
            if (this.Data.Length > 1)
            {
                Minor = this.Data[1];
            }
            Revision = 0;
            if (this.Data.Length > 2)
            {
                Revision = this.Data[2];
            }
            // Both are reset to null before the length check, so a short reply leaves them null.
            BuildNumber = null;
            ReleaseState = null;
            // Needs at least 8 bytes: 3 version bytes, a 4-byte build number at offsets 3 to 6 and
            // the release state at offset 7.
            if (this.Data.Length > 7)
            {
                // Read without the reverseByteOrder flag, so the converter's default byte order
                // applies to the build number.
                this.BuildNumber = this.Data.ToUInt32(3);
                this.ReleaseState = this.Data[7];
            }
        }

        #endregion private methods
        /////////////////////////////////////////////////
    }
}
