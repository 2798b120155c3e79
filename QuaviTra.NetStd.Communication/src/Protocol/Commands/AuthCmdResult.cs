using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// EE31 command 0x2E (authentication).<br />
    /// Data: [step, challenge (uint)]; the reply of a password write holds the step only.
    /// </summary>
    public class AuthCmdResult : EECmdResultBase
    {
        public uint Challenge { get; private set; }

        internal override int? CheckMinDataLength => 1;

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            if (this.Data.Length >= 5)
                this.Challenge = ByteConverter.ToUInt32(this.Data, 1, reverseByteOrder);
        }
    }
}
