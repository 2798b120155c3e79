/*
 * Writes the k-factor as one 4-byte float payload appended to a 0xEB command addressed by 0x00,
 * 0x05, 0x00.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class SetKFactorCmdParams : EECmd0xEBParamBase
    {

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="kFactor">k-factor</param>
        public SetKFactorCmdParams(float kFactor)
            : base(0x00, 0x05, 0x00, 0, false, null)
        {
            var next = new byte[4];
            DataTypeConverter.ByteConverter.CopyToArray(kFactor, next, 0);
            AddPayload(next);
        }
    }
}
