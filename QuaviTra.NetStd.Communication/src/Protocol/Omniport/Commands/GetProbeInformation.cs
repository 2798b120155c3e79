/*
 * Requests the serial number, type and version of the probe on port 1 or 2, and reads them from a
 * JSON reply.
 */
using System;
using Newtonsoft.Json;

namespace QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;

public class GetProbeInformation : OmniportCommand<GetProbeInformationResult>
{
    public GetProbeInformation(int port)
    {
        if (port < 1 || port > 2)
            throw new ArgumentOutOfRangeException(nameof(port), "Index out of allowed range: 1-2");
        Index = port;
    }

    #region [Omniport Command]

    internal override string Command => "GetProbeInformation";

    #endregion
}

public class GetProbeInformationResult : OmniportCommandResult
{
    #region [Properties]

    /// <summary>
    /// The JsonProperty attributes map the device's lowercase, spaced keys and let Newtonsoft fill
    /// the private setters.
    /// </summary>
    [JsonProperty("serial number")]
    public string SerialNumber
    {
        get; private set;
    }

    [JsonProperty("type")]
    public string Type
    {
        get; private set;
    }

    [JsonProperty("version")]
    public string Version
    {
        get; private set;
    }

    #endregion

    #region [Protected Methods]

    protected override void DecodeReceivedData(string receivedData)
    {
        // The reply is read into a separate instance and its three fields are copied, because this
        // object is the one the caller gets back.
        var temp = JsonConvert.DeserializeObject<GetProbeInformationResult>(receivedData);

        if (temp == null)
        {
            Code = OmniportCommandResultCode.Error;
            Error = "Unable to deserialize GetProbeInformationResult!";
        }
        else
        {
            SerialNumber = temp.SerialNumber;
            Type = temp.Type;
            Version = temp.Version;
        }
    }

    #endregion
}
