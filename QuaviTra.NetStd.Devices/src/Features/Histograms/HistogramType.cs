/*
 * Histogram categories as bit flags, so Lifetime | RH gives 0x02 | 0x10 = 0x12.
 */
namespace QuaviTra.NetStd.Devices.Features.Histograms
{
    using System;

    [Flags]
    public enum HistogramType
    {
        Analysis = 0x01,
        Lifetime = 0x02,
        SensingElement = 0x04,
        ElectronicBoard = 0x08,
        RH = 0x10,
        T = 0x20
    }
}
