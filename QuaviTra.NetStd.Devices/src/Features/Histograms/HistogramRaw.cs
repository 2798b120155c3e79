/*
 * Holds one memory page's count grid together with that page's histogram type flags.
 */
namespace QuaviTra.NetStd.Devices.Features.Histograms;

public record HistogramRaw(uint[,] Data, HistogramType Type);
