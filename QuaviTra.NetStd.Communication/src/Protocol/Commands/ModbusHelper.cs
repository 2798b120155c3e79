using System.Threading.Tasks;
using QuaviTra.DataTypeConverter;
using QuaviTra.NetStd.Crc;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Builds and reads Modbus RTU frames (function 0x03, read holding registers) of one slave,
    /// e.g. to talk to a Modbus probe through the EE31 tunnel (0xF2). Register numbers and counts
    /// are big-endian, the CRC goes low byte first.
    /// </summary>
    public class ModbusHelper
    {
        private const byte ReadHoldingRegisters = 0x03;

        private readonly byte _slaveAddr;

        public ModbusHelper(byte slaveAddr)
        {
            _slaveAddr = slaveAddr;
        }

        /// <summary>
        /// [slave, 0x03, register (2), count (2), CRC (2)]
        /// </summary>
        public byte[] CreateRequest_ReadHoldingRegisters(ushort register, ushort count)
        {
            return AppendCrc(new byte[] { _slaveAddr, ReadHoldingRegisters, (byte)(register >> 8), (byte)register, (byte)(count >> 8), (byte)count });
        }

        /// <summary>
        /// [slave, 0x03, byte count, data…, CRC (2)]
        /// </summary>
        public byte[] CreateResponse_ReadHoldingRegisters(byte[] data)
        {
            var frame = new byte[3 + data.Length];
            frame[0] = _slaveAddr;
            frame[1] = ReadHoldingRegisters;
            frame[2] = (byte)data.Length;
            data.CopyTo(frame, 3);
            return AppendCrc(frame);
        }

        /// <summary>
        /// Returns the data bytes of a response frame, or null when the frame is not a valid
        /// answer of this slave.
        /// </summary>
        public byte[] ReadResponse_ReadHoldingRegistersAsBytes(byte[] response)
        {
            if (response == null || response.Length < 5 || response[0] != _slaveAddr || response[1] != ReadHoldingRegisters
                || response[2] + 5 != response.Length
                || Crc16Modbus.Get(response.Take(response.Length - 2)) != ByteConverter.ToUInt16(response, response.Length - 2))
                return null;

            return response.Skip(3).Take(response[2]).ToArray();
        }

        /// <summary>
        /// Returns the registers of a response frame, or null when the frame is not valid.
        /// </summary>
        public ushort[] ReadResponse_ReadHoldingRegisters(byte[] response)
        {
            var data = ReadResponse_ReadHoldingRegistersAsBytes(response);
            if (data == null)
                return null;

            var registers = new ushort[data.Length / 2];
            for (int i = 0; i < registers.Length; i++)
                registers[i] = (ushort)((data[2 * i] << 8) | data[2 * i + 1]);
            return registers;
        }

        /// <summary>
        /// Reads the float at register reg (two registers) through the tunnel of the sub-module;
        /// NaN when the probe does not answer.
        /// </summary>
        public async Task<float> RequestValueAsync(IEE31Protocol ee31, byte subModule, ushort reg)
        {
            var result = await ee31.TunneledDataAsync(new TunnelCmdParams(subModule, CreateRequest_ReadHoldingRegisters(reg, 2), 500, 0, 0));
            if (result.Code != EECmdResultCode.Success)
                return float.NaN;

            var data = ReadResponse_ReadHoldingRegistersAsBytes(result.Payload);
            return data != null && data.Length >= 4 ? ByteConverter.ToFloat(data, 0) : float.NaN;
        }

        private static byte[] AppendCrc(byte[] frame)
        {
            var result = new byte[frame.Length + 2];
            frame.CopyTo(result, 0);
            ByteConverter.CopyToArray(Crc16Modbus.Get(frame), result, frame.Length);
            return result;
        }
    }
}
