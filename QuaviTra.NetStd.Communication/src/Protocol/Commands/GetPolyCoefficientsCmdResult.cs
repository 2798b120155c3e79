/*
 * Decodes the polynomial coefficient reply: byte 1 carries the degree, and the floats from offset
 * 2 onward become the coefficient array.
 */
using System.Collections.Generic;
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command result container for command 'Get polynom coefficients'
/// </summary>
public class GetPolyCoefficientsCmdResult : EECmdResultBase
{
    /// <summary>Polynom degree</summary>
    public int Degree { get; private set; }

    /// <summary>Coefficients</summary>
    public float[] Coeff { get; private set; }

    /// <summary>
    /// At least the two header bytes plus one float, i.e. six bytes.
    /// </summary>
    internal override int? CheckMinDataLength => 2 + sizeof(float);

    internal override void InterpretResult(
        bool reverseByteOrder,
        IEECmdConverters cmdConv,
        IEECommandParameter cmdParams)
    {
        Degree = Data[1];

        List<float> c = [];
        // Reads one float every four bytes from offset 2, e.g. a 14-byte reply yields coefficients
        // at offsets 2, 6 and 10.
        for (int i = 2; i < Data.Length; i += sizeof(float))
            c.Add(ByteConverter.ToFloat(Data, i, reverseByteOrder));
        Coeff = c.ToArray();
    }
}
