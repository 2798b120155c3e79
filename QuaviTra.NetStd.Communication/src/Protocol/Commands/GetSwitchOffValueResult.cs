using QuaviTra.DataTypeConverter;
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command result container for command 'Get switch off value'
/// </summary>
public class GetSwitchOffValueResult : EECmdResultBase
{
    /// <summary>Output number</summary>
    public int Output { get; private set; }

    /// <summary>Measurand index</summary>
    public int MeasurandIndex { get; private set; }

    /// <summary>Switch off value</summary>
    public float SwitchOffValue { get; private set; }

    /// <summary>Hysteresis</summary>
    public float Hysteresis { get; private set; }

    /// <summary>Optional measured variable variant value</summary>
    public MVVariant? Variant { get; private set; }

    /// <summary>
    /// Output, measurand index and two floats take 10 bytes. An 11th byte holding the variant is
    /// optional.
    /// </summary>
    internal override int? CheckMinDataLength => 10;

    internal override void InterpretResult(
        bool reverseByteOrder,
        IEECmdConverters cmdConv,
        IEECommandParameter cmdParams)
    {
        Output = Data[0];
        MeasurandIndex = Data[1];
        // Switch-off value at bytes 2..5, hysteresis at 6..9.
        SwitchOffValue = ByteConverter.ToFloat(Data, 2, reverseByteOrder);
        Hysteresis = ByteConverter.ToFloat(Data, 6, reverseByteOrder);
        // The variant stays null for a 10-byte reply. The byte is cast without checking it against
        // the defined MVVariant values.
        if (Data.Length > 10)
            Variant = (MVVariant)Data[10];
    }
}
