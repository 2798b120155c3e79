/*
 * Offers the applications to choose from and the chosen one, which ApplicationSettings writes to
 * the device.
 */
using System.Collections.Generic;

namespace QuaviTra.NetStd.Devices.Features
{
    public interface IApplicationSettings
    {
        IReadOnlyCollection<IApplication> AvailableApplications { get; }
        IApplication SelectedApplication { get; set; }
    }
}
