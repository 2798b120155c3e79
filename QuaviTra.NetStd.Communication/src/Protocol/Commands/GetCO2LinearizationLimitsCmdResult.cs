/*
 * Turns a reply's data bytes into two float limit values, each read as four bytes with optional
 * byte-order reversal.
 */
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class GetCO2LinearizationLimitsCmdResult : EECmdResultBase
    {
        public float LimitPolynomNr10 { get; private set; }
        public float LimitPolynomNr11 { get; private set; }

        internal override int? CheckMinDataLength
        {
            get
            {
                // Nine bytes cover both floats: indices 1 to 4 and 5 to 8, with index 0 left
                // unread.
                return 9;
            }
        }

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            LimitPolynomNr10 = ByteConverter.ToFloat(Data, 1, reverseByteOrder);
            LimitPolynomNr11 = ByteConverter.ToFloat(Data, 5, reverseByteOrder);
        }
    }
}
