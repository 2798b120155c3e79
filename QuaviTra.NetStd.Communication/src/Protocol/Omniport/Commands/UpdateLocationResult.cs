/*
 * Decodes a location reply that holds either a full list of locations or a single one, and exposes
 * the result as a LocationItemsDto in both cases.
 */
using System.Linq;
using Newtonsoft.Json;

namespace QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;

public class UpdateLocationResult : OmniportCommandResult
{
    public LocationItemsDto LocationItems
    {
        get; private set;
    }

    #region [Internal Methods]

    internal override void PutEmulationData()
    {
        // Emulation builds 20 entries, rows 0 to 19 named "Location 1" to "Location 20", and runs
        // them through the normal decoder.
        var locations = Enumerable.Range(0, 20).Select(x => new LocationItemDto { Row = x, Content = $"Location {x + 1}" });
        var temp = new LocationItemsDto
        {
            Items = locations.ToArray()
        };
        DecodeReceivedData(JsonConvert.SerializeObject(temp));
    }

    #endregion

    #region [Protected Methods]

    protected override void DecodeReceivedData(string receivedData)
    {
        // The prefix test ignores case but needs an exact match, so a list reply with whitespace
        // before "location" falls to the single-item branch.
        if (receivedData.StartsWith("{\"location\":[", System.StringComparison.OrdinalIgnoreCase))
        {
            LocationItems = JsonConvert.DeserializeObject<LocationItemsDto>(receivedData);

            if (LocationItems == null) // could not deserialize
            {
                LocationItems = new LocationItemsDto();
                Code = OmniportCommandResultCode.Error;
                Error = "Unable to deserialize LocationItemsDto!";
            }
        }
        else
        {
            // Any other reply is read as one item and wrapped in a one-element array, so callers
            // handle both shapes alike.
            var item = JsonConvert.DeserializeObject<LocationItemDto>(receivedData);
            if (item == null) // could not deserialize
            {
                LocationItems = new LocationItemsDto();
                Code = OmniportCommandResultCode.Error;
                Error = "Unable to deserialize LocationItemDto!";
            }
            else
                LocationItems = new LocationItemsDto { Items = [item] };
        }
    }

    #endregion
}
