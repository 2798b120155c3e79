/*
 * Relay contact state at rest: normally closed or normally open.
 */
namespace QuaviTra.NetStd.Devices.Features
{
    public enum RelayOutputNormalState
    {
        NormallyClosed,
        NormallyOpen
    }
}
