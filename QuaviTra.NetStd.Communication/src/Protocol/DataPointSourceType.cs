/*
 * Where a data point comes from: master, slave, or 0xFF for inactive.
 */
namespace QuaviTra.NetStd.Communication.Protocol
{
    public enum DataPointSourceType : byte
    {
        Master = 0,
        Slave = 1,
        Inactive = 0xff
    }
}
