namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// 0xEB 
/// </summary>
public class SetWirelessMACCmdParams : EECmd0xEBParamBase
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="macAddr">6 byte mac address to be set</param>
    public SetWirelessMACCmdParams(byte[] macAddr)
        : base(11, // Length of Package (This byte included)
            0xD0, // (208) Mapped to: [208]Wireless module
            0x0100, // Attribute Idx (MAC address)
            0x00, // Attribute Sel
            false, // for 0xC0 special blockread
            macAddr)
    { 
        // Both constructors reach this check. "00-11-22-33-44-55" splits into six hex parts. Five
        // parts fail here. A part above FF makes Convert.ToByte throw first.
        if (macAddr.Length != 6)
        {
            throw new ArgumentException("Invalid MAC address (6 bytes required)", "macAddr");
        }
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="macAddrString">string in mac address format, e.g. 00:11:22:33:44:55</param>
    public SetWirelessMACCmdParams(string macAddrString)
        : this(macAddrString.Split(':', '-').Select(x => Convert.ToByte(x, 16)).ToArray())
    {
    }
}
