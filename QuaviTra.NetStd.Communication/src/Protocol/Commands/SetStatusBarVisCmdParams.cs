namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// This command is only active for displays of EE334, EE333, EE393 and higher models.
    /// </summary>
    public class SetStatusBarVisCmdParams : EECmd0xEBParamBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="visibility">0: off; 1: on; 2: auto (default)</param>
        public SetStatusBarVisCmdParams(byte visibility)
            : base(0x07, 0x04, 0x0100, 0,
                false, // only need for blockread commands
                new byte[] { visibility })
        {
            // Checked after the base constructor has stored the byte. Values above 2 throw, so no
            // instance escapes with them.
            if (visibility > 2)
                throw new ArgumentOutOfRangeException("visibility", "Only values 0, 1 and 2 are allowed");
        }
    }
}
