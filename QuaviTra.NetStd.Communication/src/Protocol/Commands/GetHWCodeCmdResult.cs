/*
 * Splits the hardware code answer into four parallel lists with one entry per 5-byte module
 * record. The same index in HWCodes, MajorVersions, MinorVersions and Revisions therefore
 * describes one module, starting with the main module at index 0.
 */
using System.Collections.Generic;
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Result class for command "get hardware code" 0x37.<br />
    /// Data: one 5-byte record [hardware code (ushort), major, minor, revision] per module;
    /// index 0 is the main module, 1.. are the sub-modules.
    /// </summary>
    public class GetHWCodeCmdResult : EECmdResultBase
    {
        /////////////////////////////////////////////////
        #region public properties/indexer

        public IList<ushort> HWCodes { get; private set; } = new List<ushort>();
        /// <summary>
        /// These lists start empty, and InterpretResult only appends to them without clearing.
        /// </summary>
        public IList<byte> MajorVersions { get; private set; } = new List<byte>();
        public IList<byte> MinorVersions { get; private set; } = new List<byte>();
        public IList<byte> Revisions { get; private set; } = new List<byte>();

        #endregion public properties/indexer
        /////////////////////////////////////////////////
        #region private methods

        internal override int? CheckMinDataLength => 5;

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            // Trailing bytes too few for a full record are ignored. With 12 bytes, records start
            // at 0 and 5, and the loop stops because 10 + 5 > 12.
            for (int pos = 0; pos + 5 <= this.Data.Length; pos += 5)
            {
                // Bytes pos and pos+1 of each record form the hardware code, read in the order
                // given by reverseByteOrder.
                this.HWCodes.Add(ByteConverter.ToUInt16(this.Data, pos, reverseByteOrder));
                this.MajorVersions.Add(this.Data[pos + 2]);
                this.MinorVersions.Add(this.Data[pos + 3]);
                this.Revisions.Add(this.Data[pos + 4]);
            }
        }

        #endregion private methods
        /////////////////////////////////////////////////
    }
}
