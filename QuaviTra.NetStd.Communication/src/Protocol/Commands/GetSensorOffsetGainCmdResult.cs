using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command result container for command 'Get sensor offset & gain params'
/// </summary>
public class GetSensorOffsetGainCmdResult : EECmdResultBase
{
    /// <summary>Gain value from the device</summary>
    public float Gain { get; private set; }

    /// <summary>Offset value from the device</summary>
    public float Offset { get; private set; }

    /// <summary>
    /// Two floats. Offset comes first on the wire, even though Gain is declared first.
    /// </summary>
    internal override int? CheckMinDataLength => 8;

    internal override void InterpretResult(
        bool reverseByteOrder,
        IEECmdConverters cmdConv,
        IEECommandParameter cmdParams)
    {
        // Same order as the payload of SetSensorOffsetGainCmdParams: offset at 0, gain at 4.
        Offset = ByteConverter.ToFloat(Data, 0, reverseByteOrder);
        Gain = ByteConverter.ToFloat(Data, 4, reverseByteOrder);
    }
}
