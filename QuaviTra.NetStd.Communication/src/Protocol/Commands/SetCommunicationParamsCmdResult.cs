namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command result container for command 'Set communication params'
/// </summary>
public class SetCommunicationParamsCmdResult : EECmdResultBase
{
    /// <summary>True if saved and applied successfully</summary>
    public bool SettingsSavedAndApplied => 
        !SettingsSavedNotApplied;

    /// <summary>True if settings are saved to flash but reset necessary to apply</summary>
    public bool SettingsSavedNotApplied { get; private set; }

    internal override int? CheckMinDataLength => 1;

    internal override void InterpretResult(
        bool reverseByteOrder,
        IEECmdConverters cmdConv,
        IEECommandParameter cmdParams)
    {
        // Only 1 means saved but not applied. Any other value, including 2 or more, is reported as
        // saved and applied.
        SettingsSavedNotApplied = Data[0] == 1 ? true : false;
    }
}
