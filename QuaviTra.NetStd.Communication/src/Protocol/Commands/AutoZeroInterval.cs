/*
 * Reads a single 32-bit unsigned interval from the device over the E² 0xEB command. The request
 * signature is class 2, category 0x6b, id 512 and parameter 0.
 */
using QuaviTra.DataTypeConverter;
using QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class GetAutoZeroIntervalCmdParams : EECmd0xEBParamBase
    {
        public GetAutoZeroIntervalCmdParams() : base(2, 0x6b, 512, 0)
        {
        }
    }

    public class GetAutoZeroIntervalCmdResult : EECmdResultBase
    {
        public uint IntervalMinutes { get; private set; }
        internal override int? CheckMinDataLength => 5;

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            // Decodes bytes 1 to 4 and skips byte 0, which is why the minimum data length is 5.
            IntervalMinutes = ByteConverter.ToUInt32(Data, 1, reverseByteOrder);
        }
    }

}
