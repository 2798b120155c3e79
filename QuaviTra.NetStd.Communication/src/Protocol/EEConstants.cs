namespace QuaviTra.NetStd.Communication.Protocol
{
    /// <summary>
    /// Constants of the EE31 frame
    /// </summary>
    internal static class EEConstants
    {
        /// <summary>
        /// Positive acknowledge byte of a reply
        /// </summary>
        public const byte EE31_ACK = 0x06;

        /// <summary>
        /// Negative acknowledge byte of a reply
        /// </summary>
        public const byte EE31_NAK = 0x15;
    }
}
