/*
 * Decodes the command 52 reply, which is one unit-system byte followed by measured values as
 * 4-byte floats.
 */
using System.Collections.Generic;
using System.Linq;
using QuaviTra.DataTypeConverter;
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// EE31 command 52.<br />
    /// Reads measured values<br />
    /// Reads 1...25 measured values from the sensor.
    /// </summary>
    public class GetMeasValueCmdResult : EECmdResultBase
    {

        public SIUSUnit Unit { get; private set; }

        public IList<float> Values { get; } = new List<float>();

        internal override int? CheckMinDataLength => 5; // 1x unit + min 1x measurement value 

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            // A Data[0] of 0 means US and 1 means UK; any other value is treated as SI.
            if (Data[0] == 0)
            {
                Unit = SIUSUnit.US;
            }
            else if (Data[0] == 1)
            {
                Unit = SIUSUnit.UK;
            }
            else
            {
                Unit = SIUSUnit.SI;
            }

            // Values start at index 1 and are four bytes each. For example, 9 data bytes give two
            // values, at offsets 1 and 5. The minimum length of 5 guarantees at least one value.
            for (int i = 1; i < Data.Length; i += 4)
            {
                Values.Add(ByteConverter.ToFloat(Data, i, reverseByteOrder));
            }
        }
    }
}
