using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// EE31 command 161 (0xA1).<br />
    /// Data: [signal (1 = voltage), float range min, float range max]
    /// </summary>
    public class GetOutputRangeCmdResult : EECmdResultBase
    {
        /// <summary>
        /// True for a voltage output, false for a current output
        /// </summary>
        public bool Voltage { get; private set; }

        /// <summary>
        /// The min. of the physical output range
        /// </summary>
        public float RangeMin { get; private set; }

        /// <summary>
        /// The max. of the physical output range
        /// </summary>
        public float RangeMax { get; private set; }

        internal override int? CheckMinDataLength => 9;

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            this.Voltage = this.Data[0] == 1;
            this.RangeMin = ByteConverter.ToFloat(this.Data, 1, reverseByteOrder);
            this.RangeMax = ByteConverter.ToFloat(this.Data, 5, reverseByteOrder);
        }
    }
}
