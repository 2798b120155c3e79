/*
 * Holds one self-adjustment per measurand class, empty by default.
 */
using System.Collections.Generic;

using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Devices
{
    internal class SelfAdjustments
    {
        public Dictionary<MVClass, ISelfAdjustment> Adjustments { get; init; } = new();
    }
}
