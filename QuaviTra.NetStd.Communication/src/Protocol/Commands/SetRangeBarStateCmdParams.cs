namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Param cmd class for 0xCB command
    /// </summary>
    public class SetRangeBarStateCmdParams : EECmd0xEBParamBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="setOn">true => setActiveRangebarIDX to rangebar(x)Enabled; false => otherweise</param>
        public SetRangeBarStateCmdParams(bool setOn)
            : base(0x07, 0x04, 0x0400, 0,
                false, // only need for blockread commands
                new byte[] { (byte)(setOn == true ? 1 : 0) })
        {
        }
    }
}
