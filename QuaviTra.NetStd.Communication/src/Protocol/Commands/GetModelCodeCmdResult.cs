using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// EE31 command 43.<br />
    /// Reads or writes the Model Code in EE31 non-volatile memory.
    /// </summary>
    public class GetModelCodeCmdResult : EECmdResultBase
    {
        public ushort ModelCode { get; private set; }

        internal override int? CheckMinDataLength => 3;

        /// <summary>
        /// Byte 0 is skipped, and the code is read from bytes 1 and 2 using reverseByteOrder. This
        /// is why at least 3 bytes are required.
        /// </summary>
        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            this.ModelCode = ByteConverter.ToUInt16(this.Data, 1, reverseByteOrder);
        }
    }
}
