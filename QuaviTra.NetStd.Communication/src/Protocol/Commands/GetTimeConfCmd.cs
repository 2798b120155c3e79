/*
 * Follows the mode-config layout. The request is [0, index], and Convert.ToByte throws for an
 * index outside 0 to 255. The reply has the index at Data[1], the data type at Data[2] and value
 * bytes from Data[3], with four bytes minimum. Emulation matches two bytes.
 */
using System;
using System.Linq;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class GetTimeConfCmdParams : EmulationGetCmdParamMatchBase<GetTimeConfCmdResult>
    {
        public GetTimeConfCmdParams(int modeIdx) : base(EE31CommandCode.GetTimeConf, null)
        {
            CmdData = new byte[] { 0, Convert.ToByte(modeIdx) };
        }

        protected override bool EmulationResponsePrependZero => true;
        protected override int LengthToMatchEmulationCmd => 2;
    }

    public class GetTimeConfCmdResult : EECmdResultBase
    {
        public byte TimeIdx { get; private set; }
        public EE31Value Value { get; private set; }

        internal override int? CheckMinDataLength { get { return 4; } }

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            TimeIdx = Data[1];
            Value = new EE31Value(Data[2], Data.Skip(3));
        }
    }
}
