using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Gets the ethernet IP Configuration.
    /// </summary>
    /// <remarks>Erwartet ipType 0 für DHCP- oder 1 für statische IPs.</remarks>
    /// <seealso cref="GetEthernetIPv4ConfCmdResult" />
    public class GetEthernetIPv4ConfCmdParams : GetEthernetSettingsCmdParams
    {
        /// <summary>
        /// Data type 2 appends ipType as the fourth request byte: 0 for DHCP, 1 for static.
        /// </summary>
        public GetEthernetIPv4ConfCmdParams(byte ipType, byte interfaceNr = 0)
            : base(interfaceNr, 2, ipType)
        {
        }
    }

    /// <summary>
    /// Result type of command GetEthernetIPv4ConfCmd.  Gets the ethernet IP Configuration.
    /// </summary>
    /// <seealso cref="EECmdResultBase" />
    public class GetEthernetIPv4ConfCmdResult : EECmdResultBase
    {
        public bool Dynamic { get; private set; }
        public IReadOnlyList<byte> IPv4 => _ipv4;
        public IReadOnlyList<byte> SubnetMask => _subnetMask;
        public IReadOnlyList<byte> Gateway => _gateway;
        public IReadOnlyList<byte> DNSServer => _dns;

        private readonly byte[] _ipv4 = Enumerable.Repeat<byte>(0, 4).ToArray();
        private readonly byte[] _subnetMask = Enumerable.Repeat<byte>(0, 4).ToArray();
        private readonly byte[] _gateway = Enumerable.Repeat<byte>(0, 4).ToArray();
        private readonly byte[] _dns = Enumerable.Repeat<byte>(0, 4).ToArray();

        /// <summary>
        /// Mindestlänge der Antwortdaten
        /// </summary>
        internal override int? CheckMinDataLength => 18;

        /// <summary>
        /// Nachbearbeitung des Command-Ergebnisses
        /// </summary>
        /// <param name="reverseByteOrder">Bytereihenfolge umdrehen.</param>
        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            // Byte 0 is skipped, and a nonzero byte 1 means dynamic. Four 4-byte fields follow at
            // offsets 2, 6, 10 and 14 and are copied unchanged. The last one ends at index 17,
            // which is why the minimum length is 18.
            byte[] data = Data;
            Dynamic = data[1] != 0;
            Array.Copy(data, 2, _ipv4, 0, 4);
            Array.Copy(data, 6, _subnetMask, 0, 4);
            Array.Copy(data, 10, _gateway, 0, 4);
            Array.Copy(data, 14, _dns, 0, 4);
        }
    }
}
