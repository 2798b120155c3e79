using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// EE31 command 159. @see EE31 user manual
    /// Reads out the current medium parameters of the device
    /// </summary>
    public class GetMediumParametersResult : EECmdResultBase
    {
        public MediumParameters Parameters { get; private set; }

        /// <summary>
        /// The response must hold a full 60-byte block before FromBytes reads fixed offsets up to
        /// 59.
        /// </summary>
        internal override int? CheckMinDataLength => MediumParameters.Size;

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            Parameters = MediumParameters.FromBytes(Data);
        }
    }
}
