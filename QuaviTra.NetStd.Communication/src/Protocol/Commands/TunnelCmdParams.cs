/*
 * Builds the 0xF2 tunnel command that wraps a payload for a sub module, and fixes the busy retry
 * policy at 5 retries 300 ms apart. The payload must not be null, since its length sizes the data.
 */
using QuaviTra.DataTypeConverter;
using System;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class TunnelCmdParams : EECmdParamBase
    {
        public TunnelCmdParams(byte subModuleNr, byte[] payload, ushort timeout, byte protocolType = 0, byte portType = 0) : 
            base(0xF2, 3, null)
        {
            TunnelCmdBusyRetries = 5;
            TunnelCmdBusyWaitMs = 300;
            // The first byte counts the header bytes after it. Port type 0 adds a 2-byte timeout,
            // giving 5; any other port type omits it, giving 3. A 4-byte payload on port 0 makes 1
            // + 5 + 4 = 10 bytes, with the payload starting at index 6.
            var count = (byte)(portType == 0 ? 5 : 3);
            CmdData = new byte[1 + count + payload.Length];
            CmdData[0] = count;
            CmdData[1] = subModuleNr;
            CmdData[2] = protocolType;
            CmdData[3] = portType;
            if (portType == 0)
            {
                ByteConverter.CopyToArray(timeout, CmdData, 4);
                Array.Copy(payload, 0, CmdData, 6, payload.Length);
            }
            else
            {
                Array.Copy(payload, 0, CmdData, 4, payload.Length);
            }
        }

        internal int TunnelCmdBusyRetries { get; private set; }

        internal int TunnelCmdBusyWaitMs { get; private set; }
    }
}
