/*
 * Maps one probe entry of the base station's probe JSON, which Probes deserializes into a
 * dictionary keyed by string. Each JsonProperty gives the exact JSON field name.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace QuaviTra.NetStd.Communication.Protocol.Ethernet
{
    public class BaseStationProbe
    {
        [JsonProperty("alertCode")]
        public long AlertCode { get; set; }

        [JsonProperty("nE2PortPos")]
        public long NE2PortPos { get; set; }

        [JsonProperty("probeType")]
        public long ProbeType { get; set; }

        [JsonProperty("probeSubType")]
        public long ProbeSubType { get; set; }

        [JsonProperty("serNrTransmitter")]
        public string SerNrTransmitter { get; set; }

        [JsonProperty("age")]
        public long Age { get; set; }

        [JsonProperty("updateIntervalSecs")]
        public long UpdateIntervalSecs { get; set; }

        /// <summary>
        /// Holds the measured values keyed by the names in the JSON. It stays null when the field
        /// is absent.
        /// </summary>
        [JsonProperty("measVals")]
        public Dictionary<string, MeasVal> MeasVals { get; set; }
    }
}
