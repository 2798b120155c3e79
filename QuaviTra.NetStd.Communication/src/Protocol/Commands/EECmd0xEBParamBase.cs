using QuaviTra.DataTypeConverter;
using QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// <para>Class for implementing Depot bus commands that interact with serial devices via the E².</para>
    /// <para>Command code: <c>0xEBn</c></para>
    /// <para>Result contains measured data if required.</para>
    /// </summary>
    public class EECmd0xEBParamBase : EECmd0xEBParamBase<EECmdResultBase>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EECmd0xEBParamBase"/>.
        /// </summary>
        /// <param name="ebClass">The EB class.</param>
        /// <param name="ebCategory">The EB category.</param>
        /// <param name="ebId">The unique device function id.</param>
        /// <param name="paramNr">The parameter number.</param>
        /// <param name="read">Read or write command.</param>
        /// <param name="payload">The actual command payload.</param>
        internal EECmd0xEBParamBase(ushort ebClass, ushort ebCategory, uint ebId, byte paramNr = 0, bool read = true, byte[] payload = null) : base(ebClass, ebCategory, ebId, paramNr, read, payload)
        {
        }
    }

    /// <summary>
    /// Builds a 0xEB command whose data starts with a 10-byte signature. The layout is: byte 0 is
    /// read (0) or write (1); bytes 1–2 are the class; bytes 3–4 are the category; byte 5 is the
    /// parameter number; bytes 6–9 are the id. Any payload follows the signature.
    /// </summary>
    public class EECmd0xEBParamBase<TResult> : EECmdParamBase<TResult>, IEBParamEmulation where TResult : EECmdResultBase, new()
    {
        private readonly byte[] _signature = new byte[10];

        internal EECmd0xEBParamBase(ushort ebClass, ushort ebCategory, uint ebId, byte paramNr = 0, bool read = true, byte[] payload = null) : base(0xEB)
        {
            Class = ebClass;
            Category = ebCategory;
            Id = ebId;
            Nr = paramNr;
            _signature[0] = (byte)(read ? 0x00 : 0x01);
            ByteConverter.CopyToArray(Class, _signature, 1);
            ByteConverter.CopyToArray(Category, _signature, 3);
            _signature[5] = paramNr;
            ByteConverter.CopyToArray(Id, _signature, 6);
            // Without a payload, CmdData is the signature array itself rather than a copy.
            if ((payload == null) || (payload.Length == 0))
            {
                CmdData = _signature;
            }
            else
            {
                AddPayload(payload);
            }
        }

        public ushort Class { get; private set; }

        public ushort Category { get; private set; }

        public uint Id { get; private set; }

        public byte Nr { get; private set; }

        /// <summary>
        /// <para>Returns the command to send over RS485.</para>
        /// </summary>
        /// <param name="busAddr">The device bus address on RS485 bus.</param>
        /// <param name="cmd">The command byte code.</param>
        /// <returns></returns>
        public byte[] GetCmdBuffer(ushort busAddr, byte cmd)
        {
            // Only the payload after the signature goes on the bus. A read command without a
            // payload produces a 6-byte frame.
            var payloadLen = CmdData.Length - _signature.Length;
            // Frame layout: bytes 0–1 are the bus address, byte 2 is the command, byte 3 is the
            // length, which counts the two fixed bytes plus the payload; bytes 4 and 5 are 0x06
            // and 0, then the payload follows. For example, a 4-byte payload gives a length of 6
            // and a 10-byte buffer.
            var cmdBuffer = new byte[6 + payloadLen];

            ByteConverter.CopyToArray(busAddr, cmdBuffer, 0);
            cmdBuffer[2] = cmd;
            cmdBuffer[3] = (byte)(2 + payloadLen);
            cmdBuffer[4] = EEConstants.EE31_ACK;
            cmdBuffer[5] = 0;
            System.Array.Copy(CmdData, _signature.Length, cmdBuffer, 6, payloadLen);

            return cmdBuffer;
        }

        /// <summary>
        /// <para>Sets the command parameters by passing the command buffer to set.</para>
        /// </summary>
        /// <param name="buffer">The command buffer to set.</param>
        /// <returns></returns>
        public bool SetCmdBuffer(byte[] buffer)
        {
            var payloadLen = CmdData.Length - _signature.Length;
            // The buffer must match the existing payload length exactly. Otherwise nothing is
            // copied and false is returned, so this cannot resize the payload.
            var ok = buffer.Length == payloadLen;

            if (ok)
            {
                // copy payload to command buffer
                System.Array.Copy(buffer, 0, CmdData, _signature.Length, payloadLen);
            }

            return ok;
        }

        /// <summary>
        /// <para>Adds command specific payload to the command.</para>
        /// </summary>
        /// <param name="payload">The payload to set.</param>
        internal void AddPayload(byte[] payload)
        {
            // Allocates a new array, so the signature array itself is never changed by adding a
            // payload.
            CmdData = new byte[_signature.Length + payload.Length];
            System.Array.Copy(_signature, CmdData, _signature.Length);
            System.Array.Copy(payload, 0, CmdData, _signature.Length, payload.Length);
        }
    }



}
