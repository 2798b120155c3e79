/*
 * Reads the model text from a reply whose first byte gives the text length.
 */
using System;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// EE31 command 49.<br />
    /// Reads the non-volatile model text from device.
    /// </summary>
    public class GetModelTextCmdResult : EECmdResultBase
    {
        public string ModelText { get; private set; }

        internal override int? CheckMinDataLength => 1;

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            // The length is capped at the bytes actually received. For example, Data[0] = 20 with
            // 11 bytes in total reads only 10 characters.
            var cnt = Math.Min(this.Data.Length - 1, this.Data[0]);
            this.ModelText = StringHelper.ExtractStringContent(this.Data, 1, cnt);
        }
    }
}
