/*
 * Maps one transmitter entry of the base station's transmitter JSON, which Transmitters
 * deserializes into a dictionary keyed by string. Each JsonProperty fixes the JSON field name, so
 * a C# property can be renamed freely, but changing an attribute string breaks the mapping.
 * Integer fields use long and voltages use double.
 */
using Newtonsoft.Json;

namespace QuaviTra.NetStd.Communication.Protocol.Ethernet
{
    public class BaseStationTransmitter
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("alertCode")]
        public long AlertCode { get; set; }

        [JsonProperty("versionHW")]
        public long VersionHw { get; set; }

        [JsonProperty("versionFWMajor")]
        public long VersionFwMajor { get; set; }

        [JsonProperty("versionFWMinor")]
        public long VersionFwMinor { get; set; }

        /// <summary>
        /// Unlike the numeric version fields, this one is a string, so any text the JSON holds is
        /// accepted.
        /// </summary>
        [JsonProperty("versionRadio")]
        public string VersionRadio { get; set; }

        [JsonProperty("devType")]
        public long DevType { get; set; }

        [JsonProperty("voltBattery")]
        public double VoltBattery { get; set; }

        [JsonProperty("voltE2Bus")]
        public double VoltE2Bus { get; set; }

        [JsonProperty("upTime")]
        public long UpTime { get; set; }

        [JsonProperty("rssiPct")]
        public long RssiPct { get; set; }

        [JsonProperty("rssiVal")]
        public long RssiVal { get; set; }

        [JsonProperty("ataiRetries")]
        public long AtaiRetries { get; set; }

        [JsonProperty("totalTxDur")]
        public long TotalTxDur { get; set; }

        [JsonProperty("age")]
        public long Age { get; set; }

        [JsonProperty("updateIntervalSecs")]
        public long UpdateIntervalSecs { get; set; }

        [JsonProperty("updateIntervalSecsNew")]
        public long UpdateIntervalSecsNew { get; set; }

        /// <summary>
        /// Null when the JSON has no probes field.
        /// </summary>
        [JsonProperty("probes")]
        public string[] Probes { get; set; }
    }
}
