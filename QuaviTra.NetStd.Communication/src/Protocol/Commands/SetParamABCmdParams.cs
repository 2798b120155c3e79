using System.Diagnostics.CodeAnalysis;
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command parameter container for command 'Set Parameter A,B[,C,D,E]'
/// </summary>
/// <remarks>Cmd: 171</remarks>
[SuppressMessage("ReSharper", "InconsistentNaming")]
public class SetParamABCmdParams : EECmdParamBase<EECmdResultBase>, IEmulationSetCommand
{
    /// <summary>
    /// Constructor for parameters A and B
    /// </summary>
    /// <param name="paramA">Parameter A</param>
    /// <param name="paramB">Parameter B</param>
    public SetParamABCmdParams(float paramA, float paramB)
        : base(171)
    {
        // Short form: 8 bytes, A at 0 and B at 4. An emulated get returns this length, so C, D and
        // E stay null.
        CmdData = new byte[8];
        ByteConverter.CopyToArray(paramA, CmdData, 0);
        ByteConverter.CopyToArray(paramB, CmdData, 4);
    }

    /// <summary>
    /// Constructor for parameters A, B, C, D and E
    /// </summary>
    /// <param name="paramA">Parameter A</param>
    /// <param name="paramB">Parameter B</param>
    /// <param name="paramC">Dummy. Only for emulator necessary.</param>
    /// <param name="paramD">Dummy. Only for emulator necessary.</param>
    /// <param name="paramE">Dummy. Only for emulator necessary.</param>
    public SetParamABCmdParams(
        float paramA, float paramB, float paramC, float paramD, float paramE)
        : base(171)
    {
        // Long form: 20 bytes, five floats at 0, 4, 8, 12 and 16. An emulated get of exactly 20
        // bytes fills C, D and E.
        CmdData = new byte[20];
        ByteConverter.CopyToArray(paramA, CmdData, 0);
        ByteConverter.CopyToArray(paramB, CmdData, 4);
        ByteConverter.CopyToArray(paramC, CmdData, 8);
        ByteConverter.CopyToArray(paramD, CmdData, 12);
        ByteConverter.CopyToArray(paramE, CmdData, 16);
    }

    #region IEmulationSetCommand implementation...

    /// <summary>
    /// Takes over the payload of an emulated 'SET'-command
    /// </summary>
    public EE31NAKError SetEmulationCmdPayload(byte[] cmdPayload)
    {
        // Copies into the existing buffer of 8 or 20 bytes. A longer payload makes Array.Copy
        // throw. A shorter one overwrites only the leading bytes and keeps the rest.
        Array.Copy(cmdPayload, CmdData!, cmdPayload.Length);
        // Every payload that fits is accepted.
        return EE31NAKError.None;
    }

    #endregion
}
