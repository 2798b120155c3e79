/*
 * Turns pressure compensation on or off through one read-write flag.
 */
namespace QuaviTra.NetStd.Devices.Features
{
    public interface IPressureCompensation
    {
        bool Enabled { get; set; }
    }
}
