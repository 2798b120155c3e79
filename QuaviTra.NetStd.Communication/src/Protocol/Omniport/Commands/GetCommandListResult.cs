/*
 * Keeps the reply to the command-list request as one string, after the base decoder has trimmed CR
 * and LF and filtered out error replies.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;

public class GetCommandListResult : OmniportCommandResult
{
    #region [Properties]

    public string Commands
    {
        get; private set;
    }

    #endregion
    #region [Protected Methods]

    protected override void DecodeReceivedData(string receivedData)
    {
        Commands = receivedData;
    }

    #endregion
}
