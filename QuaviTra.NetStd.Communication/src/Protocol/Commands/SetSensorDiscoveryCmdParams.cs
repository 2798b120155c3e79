namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// SetSensorDiscovery param class for 0xEB command
/// </summary>
public class SetSensorDiscoveryCmdParams : EECmd0xEBParamBase
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="discoveryOn">should be true => see attribute</param>
    /// <remarks>Should be true if you want the sensor on DP valid</remarks>
    public SetSensorDiscoveryCmdParams(bool discoveryOn)
        : base(11, 0xB5, 0x0200, 0,
            false, // only need for blockread commands
            new byte[] { Convert.ToByte(discoveryOn) })
    {
    }
}
