/*
 * JSON shape of one location entry: its text under "content" and its row under "row".
 */
namespace QuaviTra.NetStd.Communication.Protocol.Omniport.Commands
{
  using Newtonsoft.Json;

  public class LocationItemDto
  {
    #region "Properties"

    [JsonProperty("content")]
    public string Content { get; set; }
    [JsonProperty("row")]
    public int Row { get; set; }

    #endregion "Properties"
  }
}
