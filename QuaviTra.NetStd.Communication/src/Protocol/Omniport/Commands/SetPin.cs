/*
 * Sends a PIN as the command's index text. The result decodes nothing beyond the base error
 * handling.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;

public class SetPinCode : OmniportCommand<SetPinCodeResult>
{
    #region [Public Methods]

    public SetPinCode(string pin)
    {
        // Input must parse as an integer, and D4 pads it: "42" becomes "0042", while "12345" stays
        // as is.
        var pinNum = int.Parse(pin);
        Pin = $"{pinNum:D4}";
        IndexString = Pin;
    }

    #endregion

    #region Private Methods

    internal string Pin
    {
        get;
    }



    #endregion

    #region [Omniport Command]

    internal override string Command => "setPINCode";

    #endregion
}

public class SetPinCodeResult : OmniportCommandResult
{
    #region [Protected Methods]

    protected override void DecodeReceivedData(string receivedData)
    {
    }

    #endregion
}
