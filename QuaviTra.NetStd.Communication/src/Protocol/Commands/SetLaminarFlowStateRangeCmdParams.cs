namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Param cmd class for 0xCB command
/// </summary>
public class SetLaminarFlowStateRangeCmdParams : EECmd0xEBParamBase
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="measurandIndex">0 or higher (depends what pressure sensor modules are installed at DP#)</param>
    /// <param name="minValue">measurand min value</param>
    /// <param name="maxValue">measurand max value</param>
    public SetLaminarFlowStateRangeCmdParams(int measurandIndex, float minValue, float maxValue)
        : base(0x03,
            Convert.ToUInt16(measurandIndex), // map to section with same index
            0xFF02, // WARNING!!! ATTENTION - be sure msg.OrderedBytes() is called before data gets transmitted
            0,
            false, // only need for blockread commands
            null)
    {
        // Convert.ToUInt16 in the base call throws OverflowException for a negative
        // measurandIndex. Min goes at offset 0 and max at offset 4.
        var next = new byte[2 * 4];
        DataTypeConverter.ByteConverter.CopyToArray(minValue, next, 0);
        DataTypeConverter.ByteConverter.CopyToArray(maxValue, next, 4);
        AddPayload(next);
    }
}
