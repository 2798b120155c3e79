namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// EE31 command 58.<br />
    /// Writes the non-volatile model text from the device.
    /// </summary>
    public class SetModelTextCmdResult : EECmdResultBase
    {
        public int MaxLength { get; private set; }

        internal override int? CheckMinDataLength => 1;

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            // The device answers with a single byte, which is stored as the maximum text length.
            this.MaxLength = this.Data[0];
        }
    }
}
