/*
 * Switches transparent mode on for channel 1 or 2, or off. Both commands share a result that
 * decodes nothing.
 */
using System;

namespace QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;

public class ActivateTransparentMode : OmniportCommand<TransparentModeResult>
{
    public ActivateTransparentMode(int channel)
    {
        if (channel < 1 || channel > 2)
            throw new ArgumentOutOfRangeException(nameof(channel), "Index out of allowed range: 1-2");
        Index = channel;
    }

    internal override string Command => "activateTransparentMode";
}

public class DeactivateTransparentMode : OmniportCommand<TransparentModeResult>
{
    public DeactivateTransparentMode()
    {
        // Deactivation sends the same command text as activation with index -1, that is,
        // "activateTransparentMode: -1" plus CR LF.
        Index = -1;
    }

    internal override string Command => "activateTransparentMode";
}

public class TransparentModeResult : OmniportCommandResult
{
    protected override void DecodeReceivedData(string receivedData)
    {
    }
}
