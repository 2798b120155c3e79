namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// SetDisplayConfig param cmd class for 0xCB command
/// </summary>
public class SetDisplayConfigCmdParams : EECmd0xEBParamBase
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="active">true: display configured to show sensor value, false: blank (0xFF)</param>
    public SetDisplayConfigCmdParams(bool active)
        : base(0x07, 0x05, 0x0100, 0,
            false, // only need for blockread commands
            new byte[] { Convert.ToByte(active) })
    {
    }
}
