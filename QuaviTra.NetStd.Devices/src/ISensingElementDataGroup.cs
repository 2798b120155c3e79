/*
 * Groups sensing element values under a label, which the group can ask to hide.
 */
using QuaviTra.NetStd.Devices.Common;
using System;
using System.Collections.Generic;

namespace QuaviTra.NetStd.Devices
{
    public interface ISensingElementDataGroup : ICloneable
    {
        bool HideLabel { get; }
        string Label { get; }
        SensingElementDataGroupType Type { get; }
        IEnumerable<ISensingElementData> Values { get; }
    }
}
