using QuaviTra.NetStd.Communication.Protocol;

namespace QuaviTra.NetStd.Communication.Scan
{
    /// <summary>
    /// Describes one EE31 device found on a UART link or in emulation.
    /// </summary>
    public class ProtocolScanResultEE31
    {
        internal ProtocolScanResultEE31(string uniqueID)
        {
            // The ID stays the same only within a session and is used to skip duplicate results.
            UniqueID = uniqueID;
        }

        /// <summary>
        /// Contains a unique device ID for this session.
        /// </summary>
        public string UniqueID { get; }

        /// <summary>
        /// Gets the protocol implementation instance.
        /// </summary>
        public IEE31Protocol EE31 { get; internal set; }

        /// <summary>
        /// Gets the hwCode of the device.
        /// </summary>
        public ushort HWCode { get; internal set; }

        /// <summary>
        /// Indicates if the device is running as bootloader.
        /// </summary>
        public bool IsBootloader { get; internal set; }

        /// <summary>
        /// Gets the device model name.
        /// </summary>
        public string ModelText { get; internal set; }
    }
}
