/*
 * Decodes a heater sensor properties reply: a float at bytes 0–3, an unsigned 16-bit value at
 * bytes 4–5 and, only when at least 10 bytes arrived, a float at bytes 6–9. Each read honors the
 * reverse byte order flag.
 */
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class GetHeaterSensorPropertiesCmdResult : EECmdResultBase
    {
        public float R0Ohm { get; private set; }
        public ushort TKppm { get; private set; }
        public float Beta { get; private set; }

        internal override int? CheckMinDataLength => 6;

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            R0Ohm = ByteConverter.ToFloat(Data, 0, reverseByteOrder);
            TKppm = ByteConverter.ToUInt16(Data, 4, reverseByteOrder);
            // For a reply of 6 to 9 bytes, Beta stays at its default 0 and an incomplete trailing
            // float is ignored.
            if (Data.Length >= 10)
            {
                Beta = ByteConverter.ToFloat(Data, 6, reverseByteOrder);
            }
        }
    }
}
