namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command parameter container for command 'Reset'
/// </summary>
public class ResetCmdParams : 
    EECmdParamBase<ResetCmdResult>, IEmulationCommand
{
    /// <summary>
    /// Constructor, see <see cref="ResetCmdResult.PossiblyLostCommunication"/> when using this constructor
    /// </summary>
    public ResetCmdParams() : this(null)
    {
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="mode">Reset mode of the target system</param>
    public ResetCmdParams(ResetCmdMode? mode) 
        : base(98, 
               mode == null ? null : [Convert.ToByte(mode)])
    {
    }
}
