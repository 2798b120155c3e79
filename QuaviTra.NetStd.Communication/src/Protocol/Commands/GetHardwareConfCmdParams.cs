namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// 0x1C 28
/// Get the hardware configuration
/// </summary>
public class GetHardwareConfCmdParams : EECmdParamBase
{
    /// <summary>
    /// Constructor
    /// </summary>
    public GetHardwareConfCmdParams()
        : base(0x1C)
    {
    }
}
