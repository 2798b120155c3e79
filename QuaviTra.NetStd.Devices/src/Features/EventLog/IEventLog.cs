/*
 * Contract for a device event log: download, get and import return read-only element collections
 * and take a set of PCS10Role values, while export writes to a file path with device name and
 * serial.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using QuaviTra.NetStd.Devices.Authentication;

namespace QuaviTra.NetStd.Devices.Features.EventLog
{
    public interface IEventLog
    {
        Task<IReadOnlyCollection<EventLogElement>> DownloadEvents(HashSet<PCS10Role> roles);
        Task ExportEvents(string filePath, string deviceName, string serial);
        IReadOnlyCollection<EventLogElement> GetEvents(HashSet<PCS10Role> roles);
        Task<IReadOnlyCollection<EventLogElement>> ImportEvents(string filePath, HashSet<PCS10Role> roles);
    }
}
