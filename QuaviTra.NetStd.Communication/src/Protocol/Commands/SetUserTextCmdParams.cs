/*
 * Builds the 0x3B command that writes the user text; the parameterless form sends no data.
 */
using System;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class SetUserTextCmdParams : EECmdParamBase
    {
        public SetUserTextCmdParams() : base(0x3B, null)
        {
        }

        public SetUserTextCmdParams(string text) : base(0x3B, null)
        {
            var bytes = StringHelper.StringToByteArray(text);
            // One extra byte holds a zero terminator: if the text yields 3 bytes, CmdData is 4
            // bytes with index 3 set to zero.
            CmdData = new byte[bytes.Length + 1];
            Array.Copy(StringHelper.StringToByteArray(text), CmdData, bytes.Length);
            CmdData[bytes.Length] = 0;
        }
    }
}
