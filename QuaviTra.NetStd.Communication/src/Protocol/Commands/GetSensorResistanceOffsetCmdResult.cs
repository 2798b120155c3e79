using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command result container for command 'Get sensor resistance offset'
/// </summary>
public class GetSensorResistanceOffsetCmdResult : EECmdResultBase
{
    /// <summary>Offset value from the device</summary>
    public float Offset { get; private set; }

    /// <summary>
    /// One 4-byte float.
    /// </summary>
    internal override int? CheckMinDataLength => 4;

    internal override void InterpretResult(
        bool reverseByteOrder,
        IEECmdConverters cmdConv,
        IEECommandParameter cmdParams)
    {
        Offset = ByteConverter.ToFloat(Data, 0, reverseByteOrder);
    }
}
