namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Command codes of the PI command set
    /// </summary>
    public enum PICmd : byte
    {
        /// <summary>
        /// Read a value (e.g. Ethernet settings)
        /// </summary>
        GetValue = 0x26,

        /// <summary>
        /// Device error list (subcommand 1 acknowledges an error)
        /// </summary>
        ErrorList = 0x72,
    }
}
