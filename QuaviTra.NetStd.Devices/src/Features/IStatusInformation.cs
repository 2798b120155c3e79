/*
 * Exposes a device's status information as a read-only collection of list items.
 */
namespace QuaviTra.NetStd.Devices.Features
{
    using System.Collections.Generic;

    public interface IStatusInformation
    {
        IReadOnlyCollection<StatusInformationListItem> StatusInformations { get; }
    }
}
