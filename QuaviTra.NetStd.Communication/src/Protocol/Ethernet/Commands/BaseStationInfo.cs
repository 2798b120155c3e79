/*
 * Downloads the base station info as JSON through IEthernetProtocol and deserializes it into
 * BaseStationInfoData. The file name is the settable static DownloadFilePath, appended to baseUrl.
 */
using System;

namespace QuaviTra.NetStd.Communication.Protocol.Ethernet.Commands
{
    public class BaseStationInfo
    {
        public static string DownloadFilePath { get; set; } = "getsi.json";

        public static async System.Threading.Tasks.Task<string> GetBaseStationJsonStringAsync(IEthernetProtocol ethernet, string baseUrl)
            => await ethernet.ReadJsonDataAsync(baseUrl, DownloadFilePath);

        public static async System.Threading.Tasks.Task<BaseStationInfoData> GetBaseStationInfoAsync(IEthernetProtocol ethernet, string baseUrl)
        {
            string json = await GetBaseStationJsonStringAsync(ethernet, baseUrl);

            // After a cancelled request the string is empty, and deserializing it gives null.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<BaseStationInfoData>(json);
        }
    }
}
