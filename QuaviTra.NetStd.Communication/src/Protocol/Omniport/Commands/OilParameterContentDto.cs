/*
 * Content of one oil table entry as the device sends it: a name and four integer parameters under
 * hyphenated JSON keys, in raw device units.
 */
using Newtonsoft.Json;

namespace QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;

internal class OilParameterContentDto
{
    #region [Properties]

    public string Description { get; set; } = string.Empty;

    [JsonProperty("A-parameter")]
    public int A { get; set; }

    [JsonProperty("B-parameter")]
    public int B { get; set; }

    [JsonProperty("C-parameter")]
    public int C { get; set; }

    [JsonProperty("D-parameter")]
    public int D { get; set; }

    #endregion
}
