/*
 * Internal byte-backed setting selectors, valued zero to five in declaration order.
 */
namespace QuaviTra.NetStd.Devices.Configuration
{
    internal enum ConfigurableMode : byte
    {
        GlobalProbeRetries
        , GlobalProbeTimeoutMs
        , GetMaxRequestTimeout
        , MeanFilterCoefficient
        , MinMaxResetIntervalSec
        , SilenceModbus
    }
}
