/*
 * One measured value and its age, as found in a probe's measVals map.
 */
using Newtonsoft.Json;

namespace QuaviTra.NetStd.Communication.Protocol.Ethernet
{
    public class MeasVal
    {
        [JsonProperty("value")]
        public double Value { get; set; }

        [JsonProperty("age")]
        public long Age { get; set; }
    }
}
