using System.Diagnostics.CodeAnalysis;
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command parameter container for command 'Get Param C1, C2, C3, C4'
/// </summary>
/// <remarks>Cmd: 178</remarks>
[SuppressMessage("ReSharper", "InconsistentNaming")]
public class GetParamC1C4CmdParams :
    EECmdParamBase<GetParamC1C4CmdResult>, IEmulationGetCommand
{
    /// <summary>
    /// Constructor
    /// </summary>
    public GetParamC1C4CmdParams()
        : base(178)
    {
    }

    #region IEmulationGetCommand implementation...

    /// <summary>
    /// Echoes the 16-byte payload stored by the matching set command (cmd 177).
    /// </summary>
    EmulationResponse IEmulationGetCommand.
        GetEmulationResponsePayload(
            byte[] cmdPayload,
            IEmulationSetCommand setCommand)
    {
        return EmulationResponse.Ok(setCommand.CmdData!);
    }

    #endregion
}
