using System;
using System.Collections.Generic;
using QuaviTra.DataTypeConverter;
using QuaviTra.NetStd.Crc;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// The base class for all command parameter classes. It holds the command ID, its payload and
    /// the transmission settings and builds the EE31 frame.
    /// </summary>
    public class EECmdParamBase : IEECommandParameter
    {
        /// <summary>
        /// Initializes an instance of EECmdParamBase
        /// </summary>
        /// <param name="cmd">Command ID</param>
        /// <param name="cmdData">Payload of the command</param>
        public EECmdParamBase(byte cmd, byte[] cmdData = null)
            : this(cmd, null, null, null, cmdData)
        {
        }

        /// <summary>
        /// Initializes an instance of EECmdParamBase
        /// </summary>
        /// <param name="cmd">Command ID</param>
        /// <param name="cmdTries">Number of request attempts</param>
        /// <param name="cmdData">Payload of the command</param>
        internal EECmdParamBase(byte cmd, int cmdTries, byte[] cmdData = null)
            : this(cmd, null, cmdTries, null, cmdData)
        {
        }

        /// <summary>
        /// Initializes an instance of EECmdParamBase
        /// </summary>
        /// <param name="cmd">Command ID</param>
        /// <param name="cmdTries">Number of request attempts</param>
        /// <param name="cmdTimeoutMs">Timeout in milliseconds</param>
        /// <param name="cmdData">Payload of the command</param>
        internal EECmdParamBase(byte cmd, int cmdTries, int cmdTimeoutMs, byte[] cmdData = null)
            : this(cmd, null, cmdTries, cmdTimeoutMs, cmdData)
        {
        }

        /// <summary>
        /// Initializes an instance of EECmdParamBase
        /// </summary>
        /// <param name="cmd">Command ID</param>
        /// <param name="cmdAddr">Command address</param>
        /// <param name="cmdTries">Number of request attempts</param>
        /// <param name="cmdTimeoutMs">Timeout in milliseconds</param>
        /// <param name="cmdData">Payload of the command</param>
        internal EECmdParamBase(Byte cmd, UInt16? cmdAddr, Int32? cmdTries, Int32? cmdTimeoutMs, byte[] cmdData = null)
        {
            Cmd = cmd;
            CmdBusAddr = cmdAddr;
            CmdTries = cmdTries;
            CmdTimeoutMs = cmdTimeoutMs;
            CmdData = cmdData;
        }

        /// <summary>
        /// Gets the command ID.
        /// </summary>
        public byte Cmd { get; protected set; }

        /// <summary>
        /// Gets the payload of the command (without bus address).
        /// </summary>
        public byte[] CmdData { get; protected internal set; }

        /// <summary>
        /// Gets or sets the bus address; no address is sent when null.
        /// </summary>
        public ushort? CmdBusAddr { get; set; }

        /// <summary>
        /// Gets or sets the number of request attempts; the protocol's default is used when null.
        /// </summary>
        public int? CmdTries { get; set; }

        /// <summary>
        /// Gets or sets the timeout in milliseconds; the protocol's default is used when null.
        /// </summary>
        public int? CmdTimeoutMs { get; set; }

        /// <summary>
        /// Builds the frame: bus address (2 bytes), command, payload length, payload, checksum,
        /// followed by the raw data (not covered by the checksum).
        /// </summary>
        /// <param name="rawDataToTx">Raw data appended after the checksum</param>
        public byte[] GetCmdFrame(byte[]? rawDataToTx = null)
        {
            var data = CmdData ?? Array.Empty<byte>();
            var frame = new List<byte>(data.Length + 5 + (rawDataToTx?.Length ?? 0));

            if (CmdBusAddr.HasValue)
            {
                var addr = new byte[2];
                ByteConverter.CopyToArray(CmdBusAddr.Value, addr, 0);
                frame.AddRange(addr);
            }

            frame.Add(Cmd);
            frame.Add((byte)data.Length);
            frame.AddRange(data);
            frame.Add(CrcEE31.Get(frame));

            if (rawDataToTx != null)
                frame.AddRange(rawDataToTx);

            return frame.ToArray();
        }

        /// <summary>
        /// Called before the frame is built. Derived classes convert measurand codes in CmdData
        /// into the device's indexes here.
        /// </summary>
        /// <param name="protConverters">Command converters of the protocol</param>
        internal virtual void ConvertData(IEECmdConverters protConverters)
        {
        }
    }
}
