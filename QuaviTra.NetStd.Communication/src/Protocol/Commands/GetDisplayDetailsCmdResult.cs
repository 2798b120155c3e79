namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Result of GetDisplayDetailsCmdParams.<br />
    /// Data: [status, switch interval (100 ms steps), backlight brightness, contrast, orientation];
    /// 0xFF stands for a value that is not available (the inverse of SetDisplayDetailsCmdParams).
    /// </summary>
    public class GetDisplayDetailsCmdResult : EECmdResultBase
    {
        public ushort? SwitchIntervalMs { get; private set; }
        public byte? BacklightBrightness { get; private set; }
        public byte? Contrast { get; private set; }
        public DisplayOrientation? DisplayOrientation { get; private set; }

        internal override int? CheckMinDataLength { get { return 5; } }

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            SwitchIntervalMs = Data[1] != 0xFF ? (ushort)(Data[1] * 100) : null;
            BacklightBrightness = Data[2] != 0xFF ? Data[2] : null;
            Contrast = Data[3] != 0xFF ? Data[3] : null;
            DisplayOrientation = Data[4] != 0xFF ? (DisplayOrientation)Data[4] : null;
        }
    }
}
