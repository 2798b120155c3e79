using QuaviTra.DataTypeConverter;
namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Result class for command humidity properties 0x5a
    /// </summary>
    public class GetHumiditySensorPropertiesCmdResult : EECmdResultBase
    {
        /////////////////////////////////////////////////
        #region public properties/indexer

        /// <summary>
        /// The C-value of the NIST traceability function (C-value of 1 + f/(1000*K)).
        /// </summary>
        public float C76pF { get; private set; }
        /// <summary>
        /// The humidity temperature compensation parameter F (Parameter F of 1 + f/(1000*K)).
        /// </summary>
        public ushort FKppm { get; private set; }

        #endregion public properties/indexer
        /////////////////////////////////////////////////
        #region internal methods

        internal override int? CheckMinDataLength => 6;

        /// <summary>
        /// Reply layout: 4-byte float C76pF at 0 and 16-bit FKppm at 4, hence the 6-byte minimum.
        /// SetHumiditySensorPropertiesCmdParams writes the same layout.
        /// </summary>
        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            this.C76pF = this.Data.ToFloat(0, reverseByteOrder);
            this.FKppm = this.Data.ToUInt16(4, reverseByteOrder);
        }

        #endregion internal methods
        /////////////////////////////////////////////////
    }
}
