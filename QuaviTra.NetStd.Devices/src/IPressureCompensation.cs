/*
 * Exposes one switch that turns pressure compensation on or off.
 */
namespace QuaviTra.NetStd.Devices
{
    public interface IPressureCompensation
    {
        bool Enabled { get; set; }
    }
}
