/*
 * Builds the request for the latest reading of channel 1 or 2, optionally for sub-channel 0–9. The
 * channel becomes the index and the sub-channel the raw payload, so new GetLastValue(2, 5) sends
 * "GetLastValue: 2, 5" followed by CR LF.
 */
using System;

namespace QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;

public class GetLastValue : OmniportCommand<GetLastValueResult>
{
    public GetLastValue(int channel)
    {
        if (channel < 1 || channel > 2)
            throw new ArgumentOutOfRangeException(nameof(channel), "Index out of allowed range: 1-2");
        Index = channel;
    }

    public GetLastValue(int channel, int subChannel) : this(channel)
    {
        if (subChannel < 0 || subChannel > 9)
            throw new ArgumentOutOfRangeException(nameof(subChannel), "Index out of allowed range: 0-9");
        SendPayloadRaw = subChannel.ToString();
    }

    #region [Omniport Command]

    internal override string Command => "GetLastValue";

    #endregion

}
