namespace QuaviTra.NetStd.Communication.Protocol.Commands
{

    /// <summary>
    /// Param cmd class for 0xCB command
    /// </summary>
    public class SetTimeFormatCmdParams : EECmd0xEBParamBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="format">0: 24h (default), 1: am/pm: time with am/pm instead of 24 h</param>
        public SetTimeFormatCmdParams(byte format)
            : base(0x07, 0x04, 0x0300, 0,
                false, // only need for blockread commands
                new byte[] { format })
        {
            // Same post-check pattern as the date format. Only 0 and 1 pass.
            if (format > 1)
                throw new ArgumentOutOfRangeException("format", "Only values 0 and 1 are allowed");
        }
    }
}
