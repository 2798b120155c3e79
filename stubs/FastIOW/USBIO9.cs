// Stand-in for the USBIO9 access (namespace QuaviTra.NetStd.Devices.USBIO9): only named in using lines, so it holds no members.
namespace QuaviTra.NetStd.Devices.USBIO9
{
    internal static class USBIO9
    {
    }
}
