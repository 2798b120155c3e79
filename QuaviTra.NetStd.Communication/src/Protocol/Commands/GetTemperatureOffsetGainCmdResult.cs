/*
 * Decodes an offset/gain reply as two floats, at bytes 0–3 and 4–7, each honoring the reverse byte
 * order flag. A minimum length of 8 covers both values.
 */
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class GetTemperatureOffsetGainCmdResult : EECmdResultBase
    {
        public float Offset { get; private set; }
        public float Gain { get; private set; }

        internal override int? CheckMinDataLength => 8;

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            Offset = ByteConverter.ToFloat(Data, 0, reverseByteOrder);
            Gain = ByteConverter.ToFloat(Data, 4, reverseByteOrder);
        }
    }
}
