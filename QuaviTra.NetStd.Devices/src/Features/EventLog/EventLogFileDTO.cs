using System.Collections.Generic;

namespace QuaviTra.NetStd.Devices.Features.EventLog
{
    /// <summary>
    /// Data transfer class for json serialization and deserialization.
    /// </summary>
    internal class EventLogFileDTO
    {
        /// <summary>
        /// Get or set name of device the event log was read from.
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// Get or set serial number of device the event log was read from.
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// Get or set event log elements read from device.
        /// </summary>
        public IReadOnlyCollection<EventLogElement> Elements { get; set; }
    }
}
