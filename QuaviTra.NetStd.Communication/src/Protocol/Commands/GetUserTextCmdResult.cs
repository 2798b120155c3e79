/*
 * Reads the user text from a reply whose first byte gives the text length, with the characters in
 * the bytes after it.
 */
using System;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class GetUserTextCmdResult : EECmdResultBase
    {
        public string Text { get; private set; }

        internal override int? CheckMinDataLength
        {
            get
            {
                return 1;
            }
        }

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            // Clamps the declared length to the bytes actually received: with 5 bytes and Data[0]
            // = 10, 4 bytes are extracted.
            var length = Math.Min(this.Data.Length - 1, Data[0]);
            this.Text = StringHelper.ExtractStringContent(Data, 1, length);
        }
    }
}
