/*
 * Byte-backed authentication levels: Admin is zero, User is one.
 */
namespace QuaviTra.NetStd.Devices.Common
{
    public enum AuthLevel: byte
    {
        Admin = 0,
        User = 1 
    }
}
