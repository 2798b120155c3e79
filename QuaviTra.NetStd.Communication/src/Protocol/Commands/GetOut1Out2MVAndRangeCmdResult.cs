using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// EE31 command 87.<br />
    /// Data: [Out1 measurand, Out2 measurand, Out1 min, Out1 max, Out2 min, Out2 max]
    /// (the layout of SetOut1Out2MVAndRangeCmdParams).
    /// </summary>
    public class GetOut1Out2MVAndRangeCmdResult : EECmdResultBase
    {
        public byte Out1_MVCode { get; private set; }
        public float Out1_MVRangeMin { get; private set; }
        public float Out1_MVRangeMax { get; private set; }
        public byte Out2_MVCode { get; private set; }
        public float Out2_MVRangeMin { get; private set; }
        public float Out2_MVRangeMax { get; private set; }

        internal override int? CheckMinDataLength => 18;

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            // With converters the received indices are mapped back to measurand codes.
            Out1_MVCode = (byte?)cmdConv?.MVIndexToMVCode(Data[0], false) ?? Data[0];
            Out2_MVCode = (byte?)cmdConv?.MVIndexToMVCode(Data[1], false) ?? Data[1];
            Out1_MVRangeMin = ByteConverter.ToFloat(Data, 2, reverseByteOrder);
            Out1_MVRangeMax = ByteConverter.ToFloat(Data, 6, reverseByteOrder);
            Out2_MVRangeMin = ByteConverter.ToFloat(Data, 10, reverseByteOrder);
            Out2_MVRangeMax = ByteConverter.ToFloat(Data, 14, reverseByteOrder);
        }
    }
}
