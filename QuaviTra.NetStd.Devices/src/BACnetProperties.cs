using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices
{
    /// <summary>
    /// Implements all BACnet configurations.
    /// </summary>
    internal class BACnetProperties : IBACnetProperties, IReadOnlyConfiguration
    {
        /// <summary>
        /// Flag if the configuration is read only because e.g. of a securityCode
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Gets/sets of the BACnetDeviceID
        /// </summary>
        public uint DeviceID { get; set; }
    }
}
