using QuaviTra.DataTypeConverter;
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command parameter container for command 'Set switch off value' (0xCA)
/// </summary>
public class SetSwitchOffValueCmdParams : EECmdParamBase
{
    /// <summary>
    /// Payload: output, measurand index, switch off value, hysteresis and the optional variant,
    /// the layout GetSwitchOffValueResult reads.
    /// </summary>
    public SetSwitchOffValueCmdParams(int measurandIndex, float switchOffValue, float hysteresis,
        int output = 0, MVVariant? variant = null)
        : base(0xCA)
    {
        var payloadData = new List<byte> { Convert.ToByte(output), Convert.ToByte(measurandIndex) };
        ByteConverter.AppendToList(switchOffValue, payloadData);
        ByteConverter.AppendToList(hysteresis, payloadData);
        if (variant != null)
            payloadData.Add((byte)variant.Value);
        CmdData = payloadData.ToArray();
    }
}
