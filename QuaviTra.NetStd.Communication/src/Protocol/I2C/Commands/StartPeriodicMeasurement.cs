namespace QuaviTra.NetStd.Communication.Protocol.I2C.Commands
{
    public class StartPeriodicMeasurement
    {
        private static readonly byte[] _cmd = new byte[] { 0x20, 0x1E };

        /// <summary>
        /// Writes the specified i2 c.
        /// </summary>
        /// <param name="i2c">The i2 c.</param>
        public static async System.Threading.Tasks.Task WriteAsync(II2CProtocol i2c)
        {
            // Sends the start command only; the interval comes from whatever is stored in the
            // frequency register.
            await i2c.WriteAsync(_cmd);
        }
    }
}
