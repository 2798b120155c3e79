namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// EE31 command 0x39: resets the counter (or min/max value) with the given index
    /// </summary>
    public class CounterResetCmdParams : EECmdParamBase
    {
        /// <summary>
        /// The single payload byte is the counter index (see CounterResetType).
        /// </summary>
        public CounterResetCmdParams(byte index) : base(0x39, [index])
        {
        }
    }
}
