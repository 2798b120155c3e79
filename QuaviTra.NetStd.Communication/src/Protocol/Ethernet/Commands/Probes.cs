/*
 * Downloads the probe JSON and turns its top-level object into a dictionary of BaseStationProbe
 * keyed by property name. GetProbesAsync returns a new dictionary, which is empty when no text was
 * downloaded.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace QuaviTra.NetStd.Communication.Protocol.Ethernet.Commands
{
    public class Probes
    {
        public static string DownloadFilePath { get; set; } = "getpr.json";

        public static async System.Threading.Tasks.Task<string> GetProbesJsonStringAsync(IEthernetProtocol protocol, string baseUrl)
            => await protocol.ReadJsonDataAsync(baseUrl, DownloadFilePath);

        public static async System.Threading.Tasks.Task<Dictionary<string, BaseStationProbe>> GetProbesAsync(IEthernetProtocol protocol, string baseUrl)
        {
            var result = new Dictionary<string, BaseStationProbe>();
            string json = await GetProbesJsonStringAsync(protocol, baseUrl);

            // ReadJsonDataAsync returns an empty string on cancellation, so the result stays empty
            // instead of being parsed.
            if (!string.IsNullOrEmpty(json))
            {
                var dict = JsonConvert.DeserializeObject<Dictionary<string, BaseStationProbe>>(json);
                foreach (var probe in dict)
                {
                    // Add would throw on a duplicate key, but the keys come from a dictionary and
                    // are already unique.
                    result.Add(probe.Key, probe.Value);
                }
            }

            return result;
        }
    }
}
