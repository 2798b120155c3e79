/*
 * Defines the relay output modes and the relay's normal contact state.
 */
namespace QuaviTra.NetStd.Devices
{
    public enum RelayOutputMode
    {
        Hysteresis,
        Window,
        ErrorIndicator
    };

    public enum RelayOutputNormalState
    {
        NormallyClosed,
        NormallyOpen
    };
}
