using System.Diagnostics.CodeAnalysis;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command parameter container for command 'Set serial'
/// </summary>
[SuppressMessage("ReSharper", "InconsistentNaming")]
public class SetSerialCmdParams : EECmdParamBase
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="serial">New serial number</param>
    /// <param name="factoryData">True to set serial, just writable by manufacturer</param>
    public SetSerialCmdParams(string serial, bool factoryData = false) 
        : base(96, 3, null)
    {
        // The factory serial goes out directly as command 96. The user serial is wrapped in
        // command 240.
        byte[] serialData = 
            StringHelper.StringToByteArray(serial);

        if (factoryData)
        {
            Cmd = 96;
            CmdData = serialData;
        }
        else
        {
            // On EE08 this is necessary if not interpret option to write serial
            // to OW-side only (weg. com packages)
            Cmd = 240;
            // 3-byte header plus the serial: an 8-byte serial gives 11 bytes. Byte 2 carries
            // command 96, which is the one actually applied.
            CmdData = new byte[3 + serialData.Length];
            CmdData[0] = 0x00; // <-- Sub module address
            CmdData[1] = 0x00; // <-- Reserved
            CmdData[2] = 96; // <-- True OW command for Serial
            Array.Copy(serialData, 0, CmdData, 3, serialData.Length);
        }
    }

    /// <summary>
    /// Constructor, just necessary for EE08
    /// </summary>
    /// <param name="serial">New serial number</param>
    /// <param name="subModule">Sub-module address</param>
    public SetSerialCmdParams(string serial, int subModule = 0)
        : base(240, 3, null)
    {
        byte[] serialData = 
            StringHelper.StringToByteArray(serial);

        // Always wrapped in command 240. Only the sub-module address in byte 0 differs from the
        // user-serial form above.
        CmdData = new byte[3 + serialData.Length];
        // Convert.ToByte throws for sub-module addresses outside 0..255.
        CmdData[0] = Convert.ToByte(subModule); // <-- Sub module address
        CmdData[1] = 0x00; // <-- Reserved
        CmdData[2] = 96; // <-- True OW command for Serial
        Array.Copy(serialData, 0, CmdData, 3, serialData.Length);
    }
}
