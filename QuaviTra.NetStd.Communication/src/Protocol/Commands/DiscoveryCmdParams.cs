/*
 * Builds the discovery request and hands out rolling discovery IDs. The 12-byte CmdData carries
 * fixed unit-ID bytes, the ID, the time-slice count and the target protocol. It ends in a CRC16
 * Modbus checksum over bus address, command code, length and the first ten payload bytes.
 */
using System;
using QuaviTra.DataTypeConverter;
using QuaviTra.NetStd.Crc;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class DiscoveryCmdParams : EECmdParamBase
    {
        /// <summary>
        /// The seed adds the current UTC minute and second (0 to 118) to 0x7801, so it falls
        /// between 0x7801 and 0x7877.
        /// </summary>
        static ushort _CurrentDiscoveryId = (ushort)(0x7801 + DateTime.UtcNow.Minute + DateTime.UtcNow.Second);

        /// <summary>
        /// Returns the current ID, then advances it by step, skipping zero on wrap. For example,
        /// with step 1 from 0xFFFF this returns 0xFFFF and the next call returns 1.
        /// </summary>
        public static ushort BuildNewDiscoveryId(ushort step = 1)
        {
            var result = _CurrentDiscoveryId;
            _CurrentDiscoveryId += step;
            if (_CurrentDiscoveryId == 0)
                _CurrentDiscoveryId += 1;
            return result;
        }

        public DiscoveryCmdParams(ushort discoveryId, ushort txBusAddr = 0, byte numberOfTimeslices = 20, int timeoutMs = 500, 
                                  BusProtocolType switchToProtocol = BusProtocolType.EE31Slave) 
            : base(EE31CommandCode.Discovery, txBusAddr, 0, timeoutMs)
        {
            CmdData = new byte[12];
            CmdData[0] = 0;    // MSB
            CmdData[1] = 0;    // LSB
            CmdData[2] = 0xAC; // Unit-ID 
            CmdData[3] = 0xEB; // Unit-ID
            CmdData[4] = (byte)(discoveryId & 0x00FF);        // Low-byte: Discovery-ID
            CmdData[5] = (byte)((discoveryId >> 8) & 0x00FF); // High-byte: Discovery-ID
            CmdData[6] = numberOfTimeslices;
            CmdData[7] = (byte)switchToProtocol;
            CmdData[8] = 0xBE; // (constant) PingAckPayload
            CmdData[9] = 0xCA; // (constant) PingAckPayload

            // Checksum CRC16 is over BusAddr|CMD|LEN|CmdData
            var sequence = new byte[4 + CmdData.Length - 2];
            ByteConverter.CopyToArray(txBusAddr, sequence, 0);
            sequence[2] = Cmd;
            sequence[3] = (byte)CmdData.Length; // length includes checksum bytes
            System.Array.Copy(CmdData, 0, sequence, 4, CmdData.Length - 2);
            // The 14-byte sequence holds two address bytes, the command, the length 12 and
            // CmdData[0..9]. The CRC goes into CmdData[10..11].
            var crc = Crc16Modbus.Get(sequence);
            ByteConverter.CopyToArray(crc, CmdData, 10);
        }
    }
}
