using System.Collections.Generic;
using QuaviTra.NetStd.Communication.Protocol.Ethernet;

namespace QuaviTra.NetStd.Devices.Ports
{
    /// <summary>
    /// Represents a port providing EthernetHart communication features.
    /// </summary>
    /// <seealso cref="IDevicePort" />
    public interface IEthernetPort : IDevicePort
    {
        /// <summary>
        /// Gets or sets the bus address to scan. If <c>null</c>, the full range of NMP addresses will be scanned - which can be a rather long process.
        /// </summary>
        /// <value>
        /// The bus address to scan.
        /// </value>
        /// <remarks>Setting this value to 0 means the full range of NMP addresses will be scanned - which can be a rather long process.</remarks>
        List<string> AddressesToScan { get; set; }

        /// <summary>
        /// Protocol used to talk to devices found at AddressesToScan.
        /// </summary>
        IEthernetProtocol EthernetProtocol { get; }
    }
}
