namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Constants of the EE31 commands
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Timeouts in milliseconds of commands that keep the device busy
        /// </summary>
        public static class BlockingTimes
        {
            public const int BlockingTime500ms = 500;
            public const int BlockingTime750ms = 750;
            public const int BlockingTime5s = 5000;
        }
    }
}
