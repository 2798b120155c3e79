/*
 * Requests the device's command list, sent as "GetCommandList: 0" plus CR LF.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;

public class GetCommandList : OmniportCommand<GetCommandListResult>
{
    internal override string Command => "GetCommandList";
}
