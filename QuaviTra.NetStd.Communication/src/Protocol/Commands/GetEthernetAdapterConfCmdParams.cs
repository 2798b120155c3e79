using System.Collections.Generic;
using System.Linq;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Gets the ethernet MAC address.
    /// </summary>
    /// <seealso cref="GetEthernetAdapterConfCmdResult" />
    public class GetEthernetAdapterConfCmdParams : GetEthernetSettingsCmdParams
    {
        /// <summary>
        /// Data type 1 requests the MAC. ipType is not sent for this type.
        /// </summary>
        public GetEthernetAdapterConfCmdParams(byte interfaceNr = 0)
            : base(interfaceNr, 1, 0)
        {
        }
    }

    /// <summary>
    /// Result type of command GetEthernetAdapterConfCmd.  Gets the ethernet MAC address.
    /// </summary>
    /// <seealso cref="EECmdResultBase" />
    public class GetEthernetAdapterConfCmdResult : EECmdResultBase
    {
        /// <summary>
        /// Gets the MAC address.
        /// </summary>
        /// <value>
        /// The MAC address.
        /// </value>
        public IReadOnlyList<byte> MAC => _mac;

        private readonly byte[] _mac = Enumerable.Repeat<byte>(0, 6).ToArray();

        /// <summary>
        /// Mindestlänge der Antwortdaten
        /// </summary>
        internal override int? CheckMinDataLength => 7;

        /// <summary>
        /// Nachbearbeitung des Command-Ergebnisses
        /// </summary>
        /// <param name="reverseByteOrder">Bytereihenfolge umdrehen.</param>
        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            // Byte 0 is skipped and bytes 1 to 6 are stored in reverse order, so data[6] becomes
            // MAC[0]. The minimum length of 7 covers index 6.
            byte[] data = Data;
            _mac[5] = data[1];
            _mac[4] = data[2];
            _mac[3] = data[3];
            _mac[2] = data[4];
            _mac[1] = data[5];
            _mac[0] = data[6];
        }
    }
}
