using QuaviTra.DataTypeConverter;
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// EE31 command 87.<br />
    /// Gets the min and max implied measured value for current or voltage outputs iXYSxA01.
    /// </summary>
    public class GetOut1Out2MVAndRangeCmdParams : EECmdParamBase
    {
        /// <summary>
        /// Takes no arguments; only command number 87 is passed to the base.
        /// </summary>
        public GetOut1Out2MVAndRangeCmdParams()
            : base(87)
        { }
    }
}
