/*
 * Maps the first reply byte to a unit system: 0 is metric, 1 is imperial/US, and any other value
 * becomes INVALID. Further bytes are ignored.
 */
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class GetUnitCmdResult : EECmdResultBase
    {
        public SIUSUnit Unit
        {
            get; private set;
        }

        internal override int? CheckMinDataLength => 1;

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            switch (Data[0])
            {
                case 0:
                    Unit = SIUSUnit.Metric; break;
                case 1:
                    Unit = SIUSUnit.ImperialUS; break;
                // A byte such as 2 or 0xFF yields INVALID rather than an exception.
                default:
                    Unit = SIUSUnit.INVALID; break;
            }
        }
    }
}
