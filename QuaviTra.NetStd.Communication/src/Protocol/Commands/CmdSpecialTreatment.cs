namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Per-command overrides. The defaults mean a 30-parameter cap, no byte reversal, and the command
/// counts as supported.
/// </summary>
public class CmdSpecialTreatment
{
    // Some FW commands have a bug so max number of parameters must be given to find the trailer
    public int MaxParams { get; set; } = 30;

    public bool ReverseByteOrder { get; set; } = false;

    public bool Unsupported { get; set; } = false;
}
