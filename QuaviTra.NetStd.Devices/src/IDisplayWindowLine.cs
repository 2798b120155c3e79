/*
 * Describes one display line: a selectable data point with an enabled flag and a precision.
 */
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Resources;
using System;

namespace QuaviTra.NetStd.Devices
{
    public interface IDisplayWindowLine : ISelectableDataPoint, IReadOnlyConfiguration, ICloneable
    {
        bool Enabled { get; set; }
        byte Precision { get; set; }
    }
}
