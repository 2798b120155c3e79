/*
 * JSON wrapper for the "location" array of entries, which starts as an empty array rather than
 * null.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Omniport.Commands
{
  using Newtonsoft.Json;
  using System;

  public class LocationItemsDto
  {
    #region "Properties"

    [JsonProperty("location")]
    public LocationItemDto[] Items { get; set; } =Array.Empty<LocationItemDto>();
    #endregion "Properties"
  }
}
