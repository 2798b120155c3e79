/*
 * Cloneable range value with two double limits, Range and RangeUS, and a redeclared ToString.
 */
using QuaviTra.NetStd.Devices.Common;
using System;

namespace QuaviTra.NetStd.Devices
{
    public interface IProbeSimulationMVRangeValue: ICloneable
    {
        Limit<double> Range { get; }
        Limit<double> RangeUS { get; }
        string ToString();
    }
}
