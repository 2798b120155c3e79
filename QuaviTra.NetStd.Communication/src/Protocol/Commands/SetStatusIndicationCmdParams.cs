namespace QuaviTra.NetStd.Communication.Protocol.Commands
{

    /// <summary>
    /// Param cmd class for 0xEB command
    /// </summary>
    public class SetStatusIndicationCmdParams : EECmd0xEBParamBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="on">true: statusbar activated, false: deactivated</param>
        public SetStatusIndicationCmdParams(bool on)
            : base(0x0d,
                0x00, // == Instanz
                0x20000,
                0,
                false, // only need for blockread commands
                new byte[] { Convert.ToByte(on) })
        {
        }
    }
}
