using System;
using System.Threading.Tasks; 
using QuaviTra.DataTypeConverter;
using QuaviTra.NetStd.Communication.Logging;
using QuaviTra.NetStd.Crc;
using Microsoft.Extensions.Logging;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// The device never answers the acknowledge, so send/receive failures are only logged and
    /// Success is returned regardless.
    /// </summary>
    internal class DiscoveryAckCmd : EECmdBase<DiscoveryAckCmdParams, EECmdResultBase>
    {
        private static readonly ILogger Logger = LogManager.GetLogger("DiscoveryAckCmd");

        protected override async Task<EECmdResultBase> DoExecuteAsync(IEECommProtocol protocol, DiscoveryAckCmdParams parameter)
        {
            if (protocol == null)
                throw new ArgumentNullException(nameof(protocol));

            var prot = protocol as EE31Protocol;
            try
            {
                var answ = await prot.SendReceiveAsync(parameter);
            }
            catch (Exception e)
            {
                // We EXPECT the timeout/failure because the device does not send any response...
                Logger.LogError(e, "SendReceiveAsync failed");
            }
            // here we MUST return a SUCCESS because the device did NOT respond with a failure.
            // In fact, it is not supposed to respond AT ALL (designed this way).
            return EECmdResultFactory<EECmdResultBase>.CreateResult(EECmdResultCode.Success, null, parameter, prot);
        }
    }

    public class DiscoveryAckCmdParams : EECmdParamBase
    {
        /// <summary>
        /// Layout: two zero bytes, unit ID, discovery ID with the low byte first, four constant
        /// payload bytes, and the CRC in bytes 10 and 11. For example, ID 0x7835 is sent as 0x35,
        /// 0x78.
        /// </summary>
        public DiscoveryAckCmdParams(ushort busAddr, ushort discoveryId) : base(EE31CommandCode.DiscoveryAck, busAddr, 0, 0)
        {
            CmdData = new byte[12];
            CmdData[0] = 0;    // MSB
            CmdData[1] = 0;    // LSB
            CmdData[2] = 0xAC; // Unit-ID 
            CmdData[3] = 0xEB; // Unit-ID
            CmdData[4] = (byte)(discoveryId & 0x00FF);        // Low-byte: Discovery-ID
            CmdData[5] = (byte)((discoveryId >> 8) & 0x00FF); // High-byte: Discovery-ID
            CmdData[6] = 0xAB; // (constant) PingAckPayload
            CmdData[7] = 0xCD; // (constant) PingAckPayload
            CmdData[8] = 0xBE; // (constant) PingAckPayload
            CmdData[9] = 0xCA; // (constant) PingAckPayload

            // Checksum CRC16 is over BusAddr|CMD|LEN|CmdData
            var sequence = new byte[4 + CmdData.Length - 2];
            // The CRC input is 14 bytes: bus address, command, a length of 12 that counts the CRC
            // bytes, and data bytes 0..9.
            ByteConverter.CopyToArray(busAddr, sequence, 0);
            sequence[2] = EE31CommandCode.DiscoveryAck;
            sequence[3] = (byte)CmdData.Length; // length includes checksum bytes
            System.Array.Copy(CmdData, 0, sequence, 4, CmdData.Length - 2);
            var crc = Crc16Modbus.Get(sequence);
            // The CRC has to be computed before this point because it covers only the bytes ahead
            // of its own slot.
            ByteConverter.CopyToArray(crc, CmdData, 10);
        }
    }
}
