/*
 * Relay status; NotAvailable is zero, so it is the default value.
 */
namespace QuaviTra.NetStd.Devices.Features
{
    public enum RelayOutputState
    {
        NotAvailable,
        Inactive,
        Active
    }
}
