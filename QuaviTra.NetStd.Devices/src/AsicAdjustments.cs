/*
 * Keeps at most one AsicAdjustment per MVClass, in a dictionary that starts empty.
 */
using QuaviTra.Measurement;
using System.Collections.Generic;

namespace QuaviTra.NetStd.Devices
{
    internal class AsicAdjustments
    {
        public Dictionary<MVClass, AsicAdjustment> Adjustments { get; init; } = new Dictionary<MVClass, AsicAdjustment>();
    }
}
