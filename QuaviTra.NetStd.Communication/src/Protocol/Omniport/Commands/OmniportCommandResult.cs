/*
 * Base for command results: holds a status code and error text, and turns a raw device reply into
 * text. Error replies are sorted out here; anything else goes to the subclass's string decoder.
 * ThrowOnError later turns a non-success code into an exception. A successful subclass decode
 * leaves Code at its default unless the subclass sets it.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;

/// <summary>
/// Base for result of an omni port command.
/// </summary>
public abstract class OmniportCommandResult
{
    #region [Properties]

    public OmniportCommandResultCode Code { get; internal set; }
    public string Error { get; internal set; } = string.Empty;

    #endregion

    #region [Protected Methods]

    /// <summary>
    /// Decode received data.
    /// </summary>
    protected abstract void DecodeReceivedData(string receivedData);

    #endregion

    #region [Public Methods]

    /// <summary>
    /// Throws an exception if there is anything unwanted in the way.
    /// </summary>
    public void ThrowOnError()
    {
        // Checked first so a missing PIN gets its own exception type. Every other non-success
        // code, WrongPin included, throws a plain Exception.
        if (Code == OmniportCommandResultCode.NeedPin)
            throw new OmniportNeedsPinException(Error);
        if (Code != OmniportCommandResultCode.Success)
            throw new System.Exception(Error);
    }

    #endregion

    #region [Internal Methods]

    /// <summary>
    /// Decode received data (raw)
    /// </summary>
    internal void DecodeReceivedData(byte[] receivedData)
    {
        // CR and LF are stripped from both ends, so a reply ending in the CR LF CR LF terminator
        // arrives without it.
        var data = StringHelper.ExtractStringContent(receivedData).Trim('\r', '\n');

        if (data.StartsWith("error", System.StringComparison.OrdinalIgnoreCase))
        {
            var errorCode = OmniportCommandResultCode.Error;

            // The specific prefixes exclude each other, so at most one of them replaces the
            // generic Error code. For example, "ERROR: Wrong PIN" gives WrongPin.
            if (data.StartsWith("error: enter pin", System.StringComparison.OrdinalIgnoreCase))
                errorCode = OmniportCommandResultCode.NeedPin;

            if (data.StartsWith("error: wrong pin", System.StringComparison.OrdinalIgnoreCase))
                errorCode = OmniportCommandResultCode.WrongPin;

            if (data.StartsWith("error: did not understand", System.StringComparison.OrdinalIgnoreCase))
                errorCode = OmniportCommandResultCode.UnknownCommand;

            Code = errorCode;
            Error = data;
            return;
        }

        DecodeReceivedData(data);
    }

    internal virtual void PutEmulationData()
    {

    }

    #endregion
}
