/*
 * Decodes the reply to the parameter A/B request into floats, honoring the requested byte order. A
 * and B are always read. C, D and E are filled only when the reply carries the extended 20-byte
 * form; otherwise they stay null.
 */
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command result container for command 'Get Param A,B,C,D,E'
/// </summary>
public class GetParamABCmdResult : EECmdResultBase
{
    /// <summary>Parameter A</summary>
    public float A { get; private set; }
    /// <summary>Parameter B</summary>
    public float B { get; private set; }
    /// <summary>Parameter C</summary>
    public float? C { get; private set; }
    /// <summary>Parameter D</summary>
    public float? D { get; private set; }
    /// <summary>Parameter E</summary>
    public float? E { get; private set; }

    /// <summary>
    /// Eight bytes are needed for the two mandatory floats A and B.
    /// </summary>
    internal override int? CheckMinDataLength => 8;

    internal override void InterpretResult(
        bool reverseByteOrder,
        IEECmdConverters cmdConv,
        IEECommandParameter cmdParams)
    {
        A = ByteConverter.ToFloat(Data, 0, reverseByteOrder);
        B = ByteConverter.ToFloat(Data, 4, reverseByteOrder);
        // Only an exact 20-byte reply fills C, D and E, so a 12- or 16-byte reply leaves all three
        // null.
        if (Data.Length == 20)
        {
            C = ByteConverter.ToFloat(Data, 8, reverseByteOrder);
            D = ByteConverter.ToFloat(Data, 12, reverseByteOrder);
            E = ByteConverter.ToFloat(Data, 16, reverseByteOrder);
        }
    }
}
