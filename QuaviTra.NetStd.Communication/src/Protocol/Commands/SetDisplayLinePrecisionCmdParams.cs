namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// 0xEB 7 4 1536
/// </summary>
public class SetDisplayLinePrecisionCmdParams : EECmd0xEBParamBase
{
    /// <summary>
    /// Convert.ToByte throws OverflowException if lineNr or precision is outside 0..255.
    /// </summary>
    public SetDisplayLinePrecisionCmdParams(
    int lineNr,
    int precision)
        : base(0x07, 0x04, 0x0600, Convert.ToByte(lineNr),
            false, // only need for blockread commands
            new byte[] { Convert.ToByte(precision) })
    {
    }
}
