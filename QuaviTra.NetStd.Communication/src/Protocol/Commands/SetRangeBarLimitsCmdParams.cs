namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Param cmd class for 0xCB command
    /// </summary>
    public class SetRangeBarLimitsCmdParams : EECmd0xEBParamBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="index">The index of the slot, the rangebar is configured for => bar4idx is configured to Carbon Dioxide per manufacturers preconfiguration</param>
        /// <param name="lowerLimit">value</param>
        /// <param name="upperLimit">value</param>
        public SetRangeBarLimitsCmdParams(int index, float lowerLimit, float upperLimit)
            : base(0x07, 0x04, 0x0500, Convert.ToByte(index),
                false, // only need for blockread commands
                null)
        {
            // Convert.ToByte in the base call throws OverflowException for an index outside
            // 0..255. Lower limit goes at offset 0, upper at 4.
            var next = new byte[2 * 4];
            DataTypeConverter.ByteConverter.CopyToArray(lowerLimit, next, 0);
            DataTypeConverter.ByteConverter.CopyToArray(upperLimit, next, 4);
            AddPayload(next);
        }
    }
}
