/*
 * Writes the medium density as one 4-byte float payload. It shares group 0x00, 0x05 with the
 * k-factor command and differs only in the 0x0100 attribute.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class SetMediumDensityCmdParams : EECmd0xEBParamBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mediumDensity">medium density</param>
        public SetMediumDensityCmdParams(float mediumDensity)
            : base(0x00, 0x05, 0x0100, 0,
                false, // only need for blockread commands
                null)
        {
            var next = new byte[4];
            DataTypeConverter.ByteConverter.CopyToArray(mediumDensity, next, 0);
            AddPayload(next);
        }
    }
}
