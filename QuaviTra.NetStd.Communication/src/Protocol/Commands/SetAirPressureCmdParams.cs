namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// 0x5D 93
/// </summary>
public class SetAirPressureCmdParams : EECmdParamBase
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="pressureMbar">value 0.0 .. 10000.0 [mBar]</param>
    public SetAirPressureCmdParams(float pressureMbar)
        : base(0x5D)
    {
        // Replaces any command data with exactly one 4-byte float.
        CmdData = new byte[4];
        DataTypeConverter.ByteConverter.CopyToArray(pressureMbar, CmdData, 0);
    }
}
