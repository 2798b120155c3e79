/*
 * Holds a tunnel reply, whose data after its first byte is the tunneled payload, and unpacks that
 * payload as an EE31 frame into a typed result. A frame must be at least 6 bytes long, have 0x06
 * at index 4 and end with a checksum byte. Its data part runs from index 5 up to the checksum.
 */
using QuaviTra.NetStd.Communication.Logging;
using Microsoft.Extensions.Logging;
using System.Linq;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class TunnelCmdResult : EECmdResultBase
    {
        private static readonly ILogger
            Logger = LogManager.GetLogger(nameof(TunnelCmdResult));

        /// <summary>
        /// Builds a new array on each access, always dropping the first data byte.
        /// </summary>
        public byte[] Payload => Data.Skip(1).Take(Data.Length - 1).ToArray();

        internal override int? CheckMinDataLength => 1;

        internal TResult GetEE31Payload<TResult>(IEECommandParameter parameter, IEECommProtocol protocol) where TResult : EECmdResultBase, new()
        {
            // Each failure path returns a fresh TResult with only Code set, so no data is decoded.
            if (Code != EECmdResultCode.Success)
            {
                Logger.LogWarning("Unable to get EE31 payload because tunnel command failed with {Code}", Code);
                return new TResult() { Code = EECmdResultCode.Failed };
            }
            if (Payload.Length < 6)
            {
                Logger.LogWarning("Tunnel payload is no valid EE31 protocoll command ({name} < 6)", nameof(Payload.Length));
                return new TResult() { Code = EECmdResultCode.InvalidResult };
            }

            if (Payload.ElementAt(4) != 0x06)
            {
                // Logs bytes 4 and 5 of the rejected frame.
                Logger.LogWarning($"Tunneled EE31 protocoll command failed with 0x{{elem4:X2}} - 0x{{elem5:X2}}", Payload.ElementAt(4), Payload.ElementAt(5));
                return new TResult() { Code = EECmdResultCode.Failed };
            }

            // The checksum covers every byte but the last, and byte addition wraps modulo 256:
            // bytes 0xF0 and 0x20 sum to 0x10.
            byte checksum = 0;
            foreach (var elem in Payload.Take(Payload.Length - 1))
            {
                checksum += elem;
            }
            if (checksum != Payload.Last())
            {
                Logger.LogWarning($"Tunneled EE31 protocoll command checksum mismatch (0x{{checksum:X2}} - 0x{{last:X2}})", checksum, Payload.Last());
                return new TResult() { Code = EECmdResultCode.Failed };
            }

            // Strips the 5 header bytes and the trailing checksum: an 8-byte frame yields data
            // bytes 5 and 6, and a 6-byte frame yields empty data.
            return EECmdResultFactory<TResult>.CreateResult(EECmdResultCode.Success,
                Payload.Skip(5).Take(Payload.Length - 6).ToArray(), parameter, protocol);
        }
    }
}
