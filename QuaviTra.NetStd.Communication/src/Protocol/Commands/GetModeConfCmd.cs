/*
 * Reads one mode configuration. The request is a zero byte plus the mode index. The reply has the
 * index at Data[1], the data type at Data[2] and value bytes from Data[3] on, so four bytes is the
 * minimum. Emulation matches on the first two request bytes.
 */
using System.Linq;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class GetModeConfCmdParams : EmulationGetCmdParamMatchBase<GetModeConfCmdResult>
    {
        public GetModeConfCmdParams(byte modeIdx) : base(EE31CommandCode.GetModeConf, null)
        {
            CmdData = new byte[] { 0, modeIdx };
        }

        protected override bool EmulationResponsePrependZero => true;
        protected override int LengthToMatchEmulationCmd => 2;
    }

    public class GetModeConfCmdResult : EECmdResultBase
    {
        public byte ModeIdx { get; private set; }
        public EE31Value Value { get; private set; }

        internal override int? CheckMinDataLength { get { return 4; } }

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            this.ModeIdx = Data[1];
            Value = new EE31Value(Data[2], Data.Skip(3));
        }
    }
}
