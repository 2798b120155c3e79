/*
 * Severity of a status entry; Warning is zero, so it is the default.
 */
namespace QuaviTra.NetStd.Devices.Features
{
    public enum StatusInformationType
    {
        Warning,
        Error,
        Unknown,
    }
}
