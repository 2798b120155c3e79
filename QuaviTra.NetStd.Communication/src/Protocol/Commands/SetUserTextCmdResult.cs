/*
 * Decodes the reply to a user text write by taking its first byte as MaxLength, so the value
 * ranges from 0 to 255; later bytes are ignored.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class SetUserTextCmdResult : EECmdResultBase
    {
        public int MaxLength { get; private set; }

        internal override int? CheckMinDataLength
        {
            get
            {
                return 1;
            }
        }

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            MaxLength = base.Data[0];
        }
    }
}
