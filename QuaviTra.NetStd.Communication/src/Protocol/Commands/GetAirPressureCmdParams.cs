namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// 0x5E 94
/// EE31 AirPressure Paramcmd Class
/// </summary>
public class GetAirPressureCmdParams : EECmdParamBase
{
    /// <summary>
    /// Constructor
    /// </summary>
    public GetAirPressureCmdParams()
        : base(0x5E, null)
    {
    }
}
