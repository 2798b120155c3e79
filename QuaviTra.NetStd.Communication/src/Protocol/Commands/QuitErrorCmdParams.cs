namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Quittierung eines aktuellen Fehlers im Gerät durch den Benutzer
    /// </summary>
    public class QuitErrorCmdParams : EECmdParamBase
    {
        /// <summary>
        /// Uses the same command code as the error list. Subcommand 1 followed by the error code
        /// acknowledges that error.
        /// </summary>
        public QuitErrorCmdParams(byte errorCode) : base((byte)PICmd.ErrorList, 1, 1000, [1, errorCode])
        {
        }
    }
}
