namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Param cmd class for 0xCB command
/// great for testing
/// </summary>
public class SetModbusMapValueCmdParams : EECmd0xEBParamBase
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="mv">e.g. mv.relativeHumidity</param>
    /// <param name="value">testvalue</param>
    public SetModbusMapValueCmdParams(Measurement.MVCode mv, float value)
        : base(12, // Length of Package (This byte included)
            (ushort)mv, // Mapped to: [0]Send Data, [1]MV, [2]Unit, [3]private Factor
            0x02, // Attribute Idx
            1, // Attribute Sel
            false, //for 0xC0 special blockread
            BitConverter.GetBytes(value)) // Data/Value
    { }
}
