/*
 * Decodes the reply to the C1–C4 request into four floats read back to back, honoring the
 * requested byte order.
 */
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command result container for command 'Get Param C1,C2,C3,C4'
/// </summary>
public class GetParamC1C4CmdResult : EECmdResultBase
{
    /// <summary>Parameter C1</summary>
    public float C1 { get; private set; }

    /// <summary>Parameter C2</summary>
    public float C2 { get; private set; }

    /// <summary>Parameter C3</summary>
    public float C3 { get; private set; }

    /// <summary>Parameter C4</summary>
    public float C4 { get; private set; }

    /// <summary>
    /// Sixteen bytes are required: four floats of four bytes each.
    /// </summary>
    internal override int? CheckMinDataLength => 16;

    internal override void InterpretResult(
        bool reverseByteOrder,
        IEECmdConverters cmdConv,
        IEECommandParameter cmdParams)
    {
        // Offsets step by four: C1 at 0, C2 at 4, C3 at 8 and C4 at 12.
        C1 = ByteConverter.ToFloat(Data, 0, reverseByteOrder);
        C2 = ByteConverter.ToFloat(Data, 4, reverseByteOrder);
        C3 = ByteConverter.ToFloat(Data, 8, reverseByteOrder);
        C4 = ByteConverter.ToFloat(Data, 12, reverseByteOrder);
    }
}
