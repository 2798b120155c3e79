/*
 * Builds the 0x53 command that sets the unit system: one byte, 0 for metric and 1 for any other
 * value, INVALID included.
 */
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class SetUnitCmdParams : EECmdParamBase
    {
        public SetUnitCmdParams(SIUSUnit unit) :
                 base(0x53, [(byte)(unit != SIUSUnit.Metric ? 1 : 0)])
        {
        }
    }
}
