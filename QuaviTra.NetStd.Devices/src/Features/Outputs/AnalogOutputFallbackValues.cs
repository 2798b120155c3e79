/*
 * Record holding an analog output's mode, measurand byte, two float ranges, a read flag and an
 * optional hardware port id.
 */
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features.Outputs;

internal record AnalogOutputFallbackValues(
    OutputMode Mode,
    byte Measurand,
    Limit<float> MVRange,
    Limit<float> PhysRange,
    bool WasRead = false,
    byte? HWPortId = null)
{
    /// <summary>
    /// Zero mode and measurand, NaN range limits, no port.
    /// </summary>
    public static AnalogOutputFallbackValues Default { get; } = new(0, 0, new Limit<float>(float.NaN, float.NaN), new Limit<float>(float.NaN, float.NaN), false, null);
}
