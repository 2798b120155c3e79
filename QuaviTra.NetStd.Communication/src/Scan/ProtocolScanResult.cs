/*
 * Holds the outcome of one scan. Each internal constructor fills exactly one protocol category,
 * while the other arrays stay empty rather than null, so callers can test Length on any of them.
 * Omniport stays null unless that constructor is used, and USBHLKAdapter is set only through the
 * initializer.
 */
using QuaviTra.FTDI;
using QuaviTra.NetStd.Communication.Scan.Ethernet;
using QuaviTra.NetStd.Communication.Scan.Modbus;
using QuaviTra.NetStd.Communication.Scan.Omniport;

namespace QuaviTra.NetStd.Communication.Scan
{
    public class ProtocolScanResult
    {
        internal ProtocolScanResult(ProtocolScanResultEE31[] eE31)
        {
            EE31 = eE31;
        }

        internal ProtocolScanResult(ProtocolScanResultI2C[] i2C)
        {
            I2C = i2C;
        }

        internal ProtocolScanResult(ProtocolScanResultModbus[] modbus)
        {
            Modbus = modbus;
        }

        internal ProtocolScanResult(ProtocolScanResultEthernet[] ethernet)
        {
            Ethernet = ethernet;
        }

        internal ProtocolScanResult(ProtocolScanResultOmniport omniport)
        {
            Omniport = omniport;
        }

        private ProtocolScanResult()
        {
        }

        public ProtocolScanResultEE31[] EE31 { get; } = [];

        public ProtocolScanResultI2C[] I2C { get; } = [];

        public ProtocolScanResultModbus[] Modbus { get; } = [];

        public ProtocolScanResultEthernet[] Ethernet { get; } = [];

        public ProtocolScanResultOmniport? Omniport { get; }


        public USBHLKAdapter? USBHLKAdapter { get; init; }

        /// <summary>
        /// Each access returns a new instance with all arrays empty and Omniport null.
        /// </summary>
        public static ProtocolScanResult Empty => new();
    }
}
