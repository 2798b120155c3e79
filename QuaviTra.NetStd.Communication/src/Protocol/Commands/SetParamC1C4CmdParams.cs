using System.Diagnostics.CodeAnalysis;
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command parameter container for command 'Set Parameter C1,C2,C3,C4'
/// </summary>
/// <remarks>Cmd: 177</remarks>
[SuppressMessage("ReSharper", "InconsistentNaming")]
public class SetParamC1C4CmdParams : EECmdParamBase<EECmdResultBase>, IEmulationSetCommand
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="c1">Parameter C1</param>
    /// <param name="c2">Parameter C2</param>
    /// <param name="c3">Parameter C3</param>
    /// <param name="c4">Parameter C4</param>
    public SetParamC1C4CmdParams(float c1, float c2, float c3, float c4)
        : base(177)
    {
        // 16 bytes, one 4-byte float per parameter in the order C1..C4.
        CmdData = new byte[16];
        ByteConverter.CopyToArray(c1, CmdData, 0);
        ByteConverter.CopyToArray(c2, CmdData, 4);
        ByteConverter.CopyToArray(c3, CmdData, 8);
        ByteConverter.CopyToArray(c4, CmdData, 12);
    }

    #region IEmulationSetCommand implementation...

    /// <summary>
    /// Takes over the payload of an emulated 'SET'-command
    /// </summary>
    public EE31NAKError SetEmulationCmdPayload(byte[] cmdPayload)
    {
        // Copies into the existing 16-byte buffer. A longer payload makes Array.Copy throw. A
        // shorter one overwrites only the leading bytes.
        Array.Copy(cmdPayload, CmdData!, cmdPayload.Length);
        return EE31NAKError.None;
    }

    #endregion
}
