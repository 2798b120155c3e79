/*
 * Requests the device identification and keeps the reply text unchanged. The command is sent with
 * the default index 0. The result stores whatever text passes the base class's error check and
 * CR/LF trimming.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;

public class GetDeviceIdentification : OmniportCommand<GetDeviceIdentificationResult>
{
    #region [Omniport Command]

    internal override string Command => "GetDeviceIdentification";

    #endregion
}

public class GetDeviceIdentificationResult : OmniportCommandResult
{
    #region [Properties]

    public string DeviceIdentification
    {
        get; private set;
    }

    #endregion

    #region [Protected Methods]

    protected override void DecodeReceivedData(string receivedData)
    {
        DeviceIdentification = receivedData;
    }

    #endregion
}
