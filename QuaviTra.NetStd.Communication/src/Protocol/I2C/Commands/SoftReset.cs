namespace QuaviTra.NetStd.Communication.Protocol.I2C.Commands
{
    public class SoftReset
    {
        private static readonly byte[] _cmd = { 0x30, 0xA2 };

        /// <summary>
        /// Writes the specified i2 c.
        /// </summary>
        /// <param name="i2c">The i2 c.</param>
        public static async System.Threading.Tasks.Task WriteAsync(II2CProtocol i2c)
        {
            await i2c.WriteAsync(_cmd);
            // Waits 100 ms after the reset command before returning, so the next command is not
            // sent while the device is restarting.
            await System.Threading.Tasks.Task.Delay(100);
        }
    }
}
