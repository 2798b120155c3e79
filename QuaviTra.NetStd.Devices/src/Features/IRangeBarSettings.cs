/*
 * Switches the range bar on or off, reports available lines and checks availability for a nullable
 * display mode.
 */
namespace QuaviTra.NetStd.Devices.Features
{
    using QuaviTra.NetStd.Communication.Protocol;
    using QuaviTra.NetStd.Devices.Common;

    public interface IRangeBarSettings
    {
        bool IsEnabled { get; set; }

        int NrOfLinesAvailable { get; }

        bool RangeBarAvailable(DisplayMode? mode);
    }
}
