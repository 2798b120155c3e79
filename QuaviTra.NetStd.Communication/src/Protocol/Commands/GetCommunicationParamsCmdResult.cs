namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command result container for command 'Get communication params'
/// </summary>
public class GetCommunicationParamsCmdResult : EECmdResultBase
{
    /// <summary>Com port settings</summary>
    public ComPortSettings ComSettings { get; private set; }

    /// <summary>Module state only available on module address > 0</summary>
    public byte? ModuleState { get; private set; }

    /// <summary>
    /// Byte 0 holds the com param bits. Byte 1, holding the module state, is optional.
    /// </summary>
    internal override int? CheckMinDataLength => 1;

    internal override void InterpretResult(
        bool reverseByteOrder,
        IEECmdConverters cmdConv,
        IEECommandParameter cmdParams)
    {
        // ModuleState stays null when the reply is only one byte.
        if (Data.Length > 1)
            ModuleState = Data[1];
        ComSettings = ComParamBitsFactory.GetComPortSettings(Data[0]);
    }
}
