/*
 * Asks the device for its type, sent as "GetDeviceType: 0" with CR LF. The result keeps the
 * trimmed reply text unless the base decoder flags an error.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;

public class GetDeviceType : OmniportCommand<GetDeviceTypeResult>
{
    internal override string Command => "GetDeviceType";
}

public class GetDeviceTypeResult : OmniportCommandResult
{
    #region [Properties]

    public string DeviceType
    {
        get; private set;
    }

    #endregion

    #region [Protected Methods]

    protected override void DecodeReceivedData(string receivedData)
    {
        DeviceType = receivedData;
    }

    #endregion
}
