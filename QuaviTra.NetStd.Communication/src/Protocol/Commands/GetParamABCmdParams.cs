using System.Diagnostics.CodeAnalysis;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command parameter container for command 'Get Parameter A,B'
/// </summary>
/// <remarks>Cmd: 172</remarks>
[SuppressMessage("ReSharper", "InconsistentNaming")]
public class GetParamABCmdParams : EECmdParamBase, IEmulationGetCommand
{
    /// <summary>
    /// Constructor
    /// </summary>
    public GetParamABCmdParams()
        : base(172)
    {
    }

    #region IEmulationGetCommand implementation...

    /// <summary>
    /// Echoes the payload last stored by the matching set command. Its length (8 or 20 bytes)
    /// depends on which set constructor built it, and that decides whether the result fills C, D
    /// and E.
    /// </summary>
    EmulationResponse IEmulationGetCommand.
        GetEmulationResponsePayload(
            byte[] cmdPayload, 
            IEmulationSetCommand setCommand)
    {
        // The set command's constructors always assign CmdData, so it is not null here.
        return EmulationResponse.Ok(setCommand.CmdData!);
    }

    #endregion
}
