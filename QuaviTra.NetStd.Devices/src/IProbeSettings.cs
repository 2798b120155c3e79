/*
 * Probe communication settings. The maxima and limits are marked JsonIgnore, so Newtonsoft
 * serializes only the retries, RS485 settings, discovery flag and timeout.
 */
using QuaviTra.NetStd.Devices.Common;
using Newtonsoft.Json;
using System;

namespace QuaviTra.NetStd.Devices
{
    public interface IProbeSettings : ICloneable
    {
        [JsonIgnore]
        int MaxNrOfProbes { get; }
        [JsonIgnore]
        int MaxNrOfDataPoints { get; }

        int NrOfRetries { get; set; }

        /// <summary>
        /// Excluded from JSON; it is meant to bound NrOfRetries.
        /// </summary>
        [JsonIgnore]
        Limit<int> NrOfRetriesLimit { get; }

        ICommunicationSettings RS485Settings { get; set; }

        bool SensorDiscoveryOn { get; set; }

        int TimeoutMs { get; set; }

        [JsonIgnore]
        Limit<int> TimeoutMsLimit { get; }
    }
}
