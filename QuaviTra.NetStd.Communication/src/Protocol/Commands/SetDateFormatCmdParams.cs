namespace QuaviTra.NetStd.Communication.Protocol.Commands
{

    /// <summary>
    /// Param cmd class for 0xCB command
    /// </summary>
    public class SetDateFormatCmdParams : EECmd0xEBParamBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="format">0 - dd.mm.yyyy    (default)
        /// 1 - mm/dd/yyyy
        /// 2 - yyyy.mm.dd
        /// </param>
        public SetDateFormatCmdParams(byte format)
            : base(0x07, 0x04, 0x0200, 0,
                false, // only need for blockread commands
                new byte[] { format })
        {
            // The base constructor has already taken the payload, so this throw only stops the
            // instance from being returned. Only 0, 1 and 2 pass.
            if (format > 2)
                throw new ArgumentOutOfRangeException("format", "Only values 0, 1 and 2 are allowed");
        }
    }
}
