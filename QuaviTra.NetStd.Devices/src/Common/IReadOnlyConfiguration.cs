/*
 * Lets a configuration object report whether it is read-only.
 */
namespace QuaviTra.NetStd.Devices.Common
{
    public interface IReadOnlyConfiguration
    {
        bool IsReadOnly { get; }
    }
}
