using System.Diagnostics.CodeAnalysis;
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command parameter container for command 'Set voltage output offset and gain'
/// </summary>
[SuppressMessage("ReSharper", "InconsistentNaming")]
public class SetOutputVoltageOffsetGainCmdParams : EECmdParamBase
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="outputNr">Output number, first number is 1</param>
    /// <param name="offset">Offset to be set @ voltage output</param>
    /// <param name="gain">Gain to be set @ voltage output</param>
    public SetOutputVoltageOffsetGainCmdParams(
        byte outputNr, float offset, float gain)
        : base(67,
               new[] {outputNr})
    {
        // Output numbers start at 1, so 0 is rejected. This check runs after the base constructor
        // has already received the one-byte array.
        if (outputNr < 1) throw new ArgumentOutOfRangeException(nameof(outputNr), "Value must be >0");

        // Payload is 9 bytes: output number at 0, offset float at 1..4, gain float at 5..8. It
        // replaces the one-byte array given to the base constructor.
        CmdData = new byte[9];
        CmdData[0] = outputNr;
        ByteConverter.CopyToArray(offset, CmdData, 1);
        ByteConverter.CopyToArray(gain, CmdData, 5);
    }
}
