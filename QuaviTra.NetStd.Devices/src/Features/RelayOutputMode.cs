/*
 * Relay switching modes: hysteresis, window, error indicator or two impulse operations.
 */
namespace QuaviTra.NetStd.Devices.Features
{
    public enum RelayOutputMode
    {
        Hysteresis,
        Window,
        ErrorIndicator,
        ImpulseOperationFrequency,
        ImpulseOperationVolume
    }
}
