namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Param cmd class for 0xCB command
    /// </summary>
    public class SetHeaterPIDRegulationParameterCmdParams : EECmd0xEBParamBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="p">p-Value</param>
        /// <param name="i">i-Value</param>
        /// <param name="d">d-Value</param>
        public SetHeaterPIDRegulationParameterCmdParams(float p, float i, float d)
            : base(0x08, 0x02, 0x0102, 0,
                false, // only need for blockread commands
                null)
        {
            // Twelve bytes, one 4-byte float per term: p at 0, i at 4, d at 8. Changing this order
            // changes which gain the device sets.
            var next = new byte[3 * 4];
            DataTypeConverter.ByteConverter.CopyToArray(p, next, 0);
            DataTypeConverter.ByteConverter.CopyToArray(i, next, 4);
            DataTypeConverter.ByteConverter.CopyToArray(d, next, 8);
            AddPayload(next);
        }
    }
}
