namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// 0xEB 
/// </summary>
public class SetWirelessMaxIdleTimeCmdParams : EECmd0xEBParamBase
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="maxIdleTimeSec"> max idle time in seconds</param>
    public SetWirelessMaxIdleTimeCmdParams(UInt16 maxIdleTimeSec)
        : base(11, // Length of Package (This byte included)
            0xD0, // (208) Mapped to: [208]Wireless module
            0x0000, // Attribute Idx
            0x00, // Attribute Sel
            false) // for 0xC0 special blockread
    { 
        // Two bytes for the ushort, 0..65535 seconds. Attribute 0x0000 on wireless instance 0xD0;
        // the MAC uses 0x0100.
        var next = new byte[2];
        DataTypeConverter.ByteConverter.CopyToArray(maxIdleTimeSec, next, 0);
        AddPayload(next);
    }
}
