namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// SetFilterLimit param class for 0xCB command
/// </summary>
public class SetFilterLimitCmdParams : EECmd0xEBParamBase
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="filterChangeValue">Specifies the change in output from the outputs required to trigger the filter</param>
    /// <param name="filterNewValue">The threshold below with no filtering is applied.</param>
    public SetFilterLimitCmdParams(float filterChangeValue, float filterNewValue)
        : base(0x03, 0x25, 0x0400, 0,
            false, // only need for blockread commands
            null)
    {
        // The floats go in reverse parameter order: filterNewValue at offset 0, filterChangeValue
        // at offset 4, eight bytes in all.
        var next = new byte[8];
        DataTypeConverter.ByteConverter.CopyToArray(filterNewValue, next, 0);
        DataTypeConverter.ByteConverter.CopyToArray(filterChangeValue, next, 4);
        AddPayload(next);
    }
}
