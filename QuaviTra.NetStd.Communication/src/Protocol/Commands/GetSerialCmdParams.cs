namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command parameter container for command 'Get serial'
/// </summary>
public class GetSerialCmdParams : EECmdParamBase<GetSerialCmdResult>
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="module">Module number in case of gateway or other sub-module</param>
    /// <param name="factoryData">Get serial, just writable by manufacturer</param>
    public GetSerialCmdParams(int module, bool factoryData = false)
        : base(97, 3, null)
    {
        // Kept so GetSerialCmd can decide whether to retry.
        FactoryData = factoryData;
        ModuleNr = module;
        // Convert.ToByte throws for modules outside 0..255.
        CmdData = new[] { Convert.ToByte(module) };
        // Bit 7 marks factory data: module 2 with factoryData becomes 0x82. Module numbers of 128
        // or more already set this bit.
        if (factoryData)
            CmdData[0] |= 0x80;
    }

    /// <summary>
    /// Constructor (for backwards compatibility)
    /// </summary>
    /// <param name="fromSlave">True to read from sub-module, must be false in case of EE07 or EE08</param>
    /// <param name="factoryData">Get serial, just writable by manufacturer</param>
    public GetSerialCmdParams(bool fromSlave = false, bool factoryData = false)
        : this(fromSlave ? 1 : 0, factoryData)
    { }

    internal bool FactoryData { get; }
    internal int ModuleNr { get; }
}
