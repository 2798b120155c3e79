/*
 * Exposes a settable BACnet DeviceID on a configuration that also implements
 * IReadOnlyConfiguration.
 */
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices
{
    public interface IBACnetProperties : IReadOnlyConfiguration
    {
        uint DeviceID { get; set; }
    }
}
