namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// SetProcessPressure param class for 0xCB command
/// </summary>
public class SetProcessPressureCmdParams : EECmd0xEBParamBase
{
    /// <summary>
    /// Action:flow measurement deactivated
    ///
    /// Constructor
    /// </summary>
    /// <param name="presMbar">value = [presMbar]</param>
    /// <remarks>MV should not be "MVCode.pressureSaved"</remarks>
    public SetProcessPressureCmdParams(float presMbar)
        : base(0x00, 0x02, 0x20400, 0, false, null)
    {
        // Same instance 0x02 as the reference temperature and pressure, but a different attribute
        // value. The payload is one 4-byte float.
        var next = new byte[4];
        DataTypeConverter.ByteConverter.CopyToArray(presMbar, next, 0);
        AddPayload(next);
    }
}
