/*
 * Lists the communication modes a device can use, each with a fixed numeric value.
 */
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices
{
    public enum CommunicationMode
    {
        Analogue = 0,
        BACnet = 1,
        Modbus = 2,
    }
}
