/*
 * Groups sensing element values under a label, with a group type and a flag to hide that label.
 */
namespace QuaviTra.NetStd.Devices.Features
{
    using System.Collections.Generic;

    public interface ISensingElementDataGroup
    {
        bool HideLabel { get; }

        string Label { get; }

        SensingElementDataGroupType Type { get; }

        IReadOnlyCollection<ISensingElementData> Values { get; }
    }
}
