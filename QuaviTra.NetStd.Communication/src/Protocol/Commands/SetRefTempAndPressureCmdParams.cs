namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// SetRefTempAndPressure param class for 0xCB command
/// </summary>
public class SetRefTempAndPressureCmdParams : EECmd0xEBParamBase
{
    /// <summary>
    /// Action:flow measurement deactivated
    ///
    /// Constructor
    /// </summary>
    /// <param name="refTempC">value = [refTempC]</param>
    /// <param name="refPresMbar">value = [refPresMbar]</param>
    /// <remarks>MV should not be "MVCode.pressureSaved"</remarks>
    public SetRefTempAndPressureCmdParams(float refTempC, float refPresMbar)
        : base(0x00,
            0x02, // == Instanz
            0x20100,
            0,
            false,
            null)
    {
        // Temperature at offset 0 and pressure at offset 4. They share instance 0x02 with the
        // process pressure.
        var next = new byte[2 * 4];
        DataTypeConverter.ByteConverter.CopyToArray(refTempC, next, 0);
        DataTypeConverter.ByteConverter.CopyToArray(refPresMbar, next, 4);
        AddPayload(next);
    }
}
