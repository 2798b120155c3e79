/*
 * Sensing element data, arranged as a read-only collection of data groups.
 */
namespace QuaviTra.NetStd.Devices.Features
{
    using System.Collections.Generic;

    public interface ISensingElement
    {
        IReadOnlyCollection<ISensingElementDataGroup> DataGroups { get; }
    }
}
