using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command parameter container for command 'Factory reset'
/// </summary>
public class FactoryResetCmdParams : EECmdParamBase
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="rstGroup">Reset group</param>
    /// <param name="rstElement">Reset element</param>
    public FactoryResetCmdParams(
        ushort rstGroup, ushort rstElement)
        : base(56)
    {
        // 4 bytes: reset group at 0..1, reset element at 2..3.
        CmdData = new byte[4];
        ByteConverter.CopyToArray(rstGroup, CmdData, 0);
        ByteConverter.CopyToArray(rstElement, CmdData, 2);
    }
}
