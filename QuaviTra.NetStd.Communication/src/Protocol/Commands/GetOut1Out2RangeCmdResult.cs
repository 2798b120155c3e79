/*
 * Decodes the answer to command 85 into two output channels, each with a voltage flag and a float
 * range.
 */
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// EE31 command 85.<br />
    /// Data: [Out1 signal, Out2 signal (1 = voltage), Out1 min, Out1 max, Out2 min, Out2 max]
    /// (the layout of SetOut1Out2RangeCmdParams).
    /// </summary>
    public class GetOut1Out2RangeCmdResult : EECmdResultBase
    {
        public bool Out1_Voltage { get; private set; }
        public float Out1_RangeMin { get; private set; }
        public float Out1_RangeMax { get; private set; }
        public bool Out2_Voltage { get; private set; }
        public float Out2_RangeMin { get; private set; }
        public float Out2_RangeMax { get; private set; }

        /// <summary>
        /// 18 bytes is two signal bytes plus four 4-byte floats at 2, 6, 10 and 14, so
        /// Out2_RangeMax ends at byte 17.
        /// </summary>
        internal override int? CheckMinDataLength => 18;

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            // No status byte comes first, so Data[0] already holds the Out1 signal type. Only the
            // value 1 counts as voltage, and any other byte gives false.
            Out1_Voltage = Data[0] == 1;
            Out2_Voltage = Data[1] == 1;
            // The floats use the byte order given by reverseByteOrder.
            Out1_RangeMin = ByteConverter.ToFloat(Data, 2, reverseByteOrder);
            Out1_RangeMax = ByteConverter.ToFloat(Data, 6, reverseByteOrder);
            Out2_RangeMin = ByteConverter.ToFloat(Data, 10, reverseByteOrder);
            Out2_RangeMax = ByteConverter.ToFloat(Data, 14, reverseByteOrder);
        }
    }
}
