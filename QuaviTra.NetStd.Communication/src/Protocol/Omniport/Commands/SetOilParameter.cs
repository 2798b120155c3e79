/*
 * Writes an oil into slot 0–19. The oil's own payload DTO is serialised as JSON after the index,
 * with spaces added after colons and commas.
 */
using System;

namespace QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;

public class SetOilParameter : OmniportCommand<SetOilParameterResult>
{
    #region [Public Methods]

    public SetOilParameter(int index, OilParameter param)
    {
        if (index < 0 || index > 19)
            throw new ArgumentOutOfRangeException(nameof(index), "Index out of allowed range: 0-19");
        Index = index;
        SendPayloadJson = param.GetPayloadForSetCommand();
    }

    #endregion
    #region [Omniport Command]

    internal override string Command => "SetOilParameter";

    #endregion
}
