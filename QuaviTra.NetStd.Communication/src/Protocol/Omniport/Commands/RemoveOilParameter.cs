/*
 * Builds remove requests for oil slots. At sends the given index unchecked. All sends 255, giving
 * "RemoveOilParameter: 255" plus CR LF.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;

public class RemoveOilParameter : OmniportCommand<RemoveOilParameterResult>
{
    #region [Public Methods]

    public static RemoveOilParameter All
    {
        get
        {
            return new RemoveOilParameter
            {
                Index = 255,
            };
        }
    }

    public static RemoveOilParameter At(int index)
    {
        return new RemoveOilParameter
        {
            Index = index,
        };
    }

    #endregion

    #region [Protected Methods]

    /// <summary>
    /// Private so that instances come only from All or At.
    /// </summary>
    private RemoveOilParameter()
    {

    }

    #endregion
    #region [Omniport Command]

    internal override string Command => "RemoveOilParameter";

    #endregion
}

public class RemoveOilParameterResult : OmniportCommandResult
{
    #region [Protected Methods]

    /// <summary>
    /// Nothing to decode; only the base class's error handling sets Code.
    /// </summary>
    protected override void DecodeReceivedData(string receivedData)
    {
    }

    #endregion
}
