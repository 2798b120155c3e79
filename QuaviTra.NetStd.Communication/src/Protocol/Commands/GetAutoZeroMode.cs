/*
 * Reads an on/off flag using an E² 0xEB request with class 2, category 0x6b, id 256 and parameter
 * 0, and turns reply byte 1 into a bool.
 */
using QuaviTra.DataTypeConverter;
using QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class GetAutoZeroModeCmdParams : EECmd0xEBParamBase
    {
        public GetAutoZeroModeCmdParams() : base(2, 0x6b, 256, 0)
        {
        }
    }


    public class GetAutoZeroModeCmdResult : EECmdResultBase
    {
        public bool IsOn { get; private set; }
        internal override int? CheckMinDataLength => 2;

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            // Any nonzero byte counts as on, and only 0 means off.
            IsOn = Data[1] != 0;
        }
    }
}
