using System.Diagnostics.CodeAnalysis;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command parameter container for command 'Set bus address'
/// </summary>
[SuppressMessage("ReSharper", "InconsistentNaming")]
public class SetBusAddressCmdParams : EECmdParamBase
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="addr">New EE bus address</param>
    public SetBusAddressCmdParams(ushort addr)
        : base(80, 2, null)
    {
        // The address fills 2 bytes, so the full ushort range 0..65535 can be sent.
        CmdData = new byte[2];
        DataTypeConverter.ByteConverter.CopyToArray(addr, CmdData, 0);
    }
}
