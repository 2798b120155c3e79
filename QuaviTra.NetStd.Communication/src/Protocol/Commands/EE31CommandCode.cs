namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// EE31 command codes used by name.
    /// </summary>
    public static class EE31CommandCode
    {
        /// <summary>
        /// Acknowledge of a discovery answer
        /// </summary>
        public const byte DiscoveryAck = 0x3F;

        /// <summary>
        /// Discovery request (module info)
        /// </summary>
        public const byte Discovery = 0x52;

        /// <summary>
        /// Get display mode (set = 0xB9)
        /// </summary>
        public const byte GetDisplayMode = 0xBA;

        /// <summary>
        /// Get/set mode configuration (byte 0: 0 = get, 1 = set)
        /// </summary>
        public const byte GetModeConf = 0xD5;

        /// <summary>
        /// Get/set time configuration (byte 0: 0 = get, 1 = set)
        /// </summary>
        public const byte GetTimeConf = 0xD6;

        /// <summary>
        /// Get/set display details (byte 0: 0 = get, 1 = set)
        /// </summary>
        public const byte GetDisplayDetails = 0xDF;

        /// <summary>
        /// Get supported parameters
        /// </summary>
        public const byte GetSupportedParams = 0xEA;
    }
}
