using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Crc;
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol
{
    /// <summary>
    /// This is just a data class to transmit the raw response data
    /// found within the EE31/ETPlus/TLP protocol response. It is
    /// used only for some commands so far:
    /// - discovery
    /// - discovery-ack
    /// </summary>
    internal class EE31CmdResponseData
    {
        /// <summary>
        /// IdentifyDevice rejects the response when this is null. Its length also drives the
        /// bootloader CRC.
        /// </summary>
        public byte[] FoundFrame { get; set; }
        public byte[] Response { get; set; }
        public EE31Result Result { get; set; }
        public int RxBusAddr { get; set; }
    }
}
