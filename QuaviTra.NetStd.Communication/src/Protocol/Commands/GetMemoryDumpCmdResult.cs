/*
 * Splits a memory-dump reply into its leading block-size byte and the bytes that follow it.
 */
using System.Linq;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// EE31 command 30
    /// </summary>
    public class GetMemoryDumpCmdResult : EECmdResultBase
    {
        public int BlockSize { get; private set; }

        public byte[] Bytes { get; private set; }

        internal override int? CheckMinDataLength => 1;

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            // BlockSize is taken from the first byte and is not checked against the number of
            // bytes that actually follow.
            this.BlockSize = this.Data[0];
            this.Bytes = this.Data.Skip(1).ToArray();
        }
    }
}
