/*
 * Lists the manufacturers an Omniport device can have; the first member is zero, the default.
 */
namespace QuaviTra.NetStd.Devices.Omniport
{
    internal enum OmniportManufacturer
    {
        QuaviTra,
        Pall,
    }
}
