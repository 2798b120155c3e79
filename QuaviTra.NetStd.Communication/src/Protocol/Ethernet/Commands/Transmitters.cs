/*
 * Downloads the transmitter JSON and copies its top-level object into a new dictionary of
 * BaseStationTransmitter keyed by property name. The file name comes from the settable static
 * DownloadFilePath.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace QuaviTra.NetStd.Communication.Protocol.Ethernet.Commands
{


    public class Transmitters
    {
        public static string DownloadFilePath { get; set; } = "gettm.json";

        public static async System.Threading.Tasks.Task<string> GetTransmittersJsonStringAsync(IEthernetProtocol protocol, string baseUrl)
            => await protocol.ReadJsonDataAsync(baseUrl, DownloadFilePath);

        public static async System.Threading.Tasks.Task<Dictionary<string, BaseStationTransmitter>> GetTransmittersAsync(IEthernetProtocol protocol, string baseUrl)
        {
            var result = new Dictionary<string, BaseStationTransmitter>();
            string json = await GetTransmittersJsonStringAsync(protocol, baseUrl);

            // An empty string, which is what a cancelled request returns, skips parsing and leaves
            // the dictionary empty.
            if (!string.IsNullOrEmpty(json))
            {
                var dict = JsonConvert.DeserializeObject<Dictionary<string, BaseStationTransmitter>>(json);
                foreach (var t in dict)
                {
                    // The keys come from the deserialized dictionary, so Add cannot meet a
                    // duplicate here.
                    result.Add(t.Key, t.Value);
                }
            }

            return result;
        }
    }
}
