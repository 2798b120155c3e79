/*
 * Requests the device's oil table and turns the JSON reply into typed oil parameters. The reply is
 * read into a throwaway result, and its OilDatabase is copied over. Each entry is then converted
 * by OilParameter.Create, which picks the Pall or QuaviTra variant by the entry's type string.
 */
using System.Linq;
using Newtonsoft.Json;

namespace QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;

public class GetOilDatabase : OmniportCommand<GetOilDatabaseResult>
{
    #region [Omniport Command]

    internal override string Command => "GetOilDatabase";

    #endregion
}

public class GetOilDatabaseResult : OmniportCommandResult
{
    #region [Properties]

    [JsonIgnore]
    public OilParameter[] OilParameters
    {
        get; private set;
    }

    [JsonProperty("Oil Database")]
    internal OilParameterDto[] OilDatabase
    {
        get; private set;
    }

    #endregion

    #region [Internal Methods]

    internal override void PutEmulationData()
    {
        var temp = new GetOilDatabaseResult
        {
            Code = OmniportCommandResultCode.Success,
            Error = string.Empty,
            OilDatabase = [
                new OilParameterDto
                {
                    Content = new OilParameterContentDto { Description = "Test Oil" },
                    Row = 1,
                    Type = OilParameterQuaviTra.TypeString
                }]
        };

        // Round-trips through JSON so emulation goes through the same decoding as a device reply.
        // The single "E plus E" row yields an OilParameterQuaviTra named "Test Oil" with A and B
        // of 0.
        DecodeReceivedData(JsonConvert.SerializeObject(temp));
    }

    #endregion

    #region [Protected Methods]

    protected override void DecodeReceivedData(string receivedData)
    {
        var temp = JsonConvert.DeserializeObject<GetOilDatabaseResult>(receivedData);

        if (temp == null)
        {
            OilDatabase = [];
            Code = OmniportCommandResultCode.Error;
            Error = "Unable to deserialize GetOilDatabaseResult!";
        }
        else
        {
            OilDatabase = temp.OilDatabase;
        }
        // An entry with an unknown type string makes Create throw NotSupportedException here.
        OilParameters = [.. OilDatabase.Select(x => OilParameter.Create(x))];
    }

    #endregion

}
