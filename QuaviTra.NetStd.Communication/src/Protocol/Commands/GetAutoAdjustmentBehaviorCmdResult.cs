using QuaviTra.DataTypeConverter;
using QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Implement Depot bus commands that interact with serial devices via the E²
    /// Category for AutoAdjustmentBehavior commands.
    /// </summary>
    public class GetAutoAdjustmentBehaviorCmdParams : EECmd0xEBParamBase<GetAutoAdjustmentBehaviorCmdResult>
    {
        /// <summary>
        /// Uses the typed base so that the generic result type is bound to
        /// GetAutoAdjustmentBehaviorCmdResult.
        /// </summary>
        public GetAutoAdjustmentBehaviorCmdParams()
            : base(0x5, 0x0B, 0x0500, 0x00)
        { }
    }

    /// <summary>
    /// Implement Depot bus commands that interact with serial devices via the E²
    /// Category for AutoAdjustmentBehavior commands.
    /// </summary>
    public class GetAutoAdjustmentBehaviorCmdResult : EECmdResultBase
    {
        public bool SwitchState { get; private set; }

        internal override int? CheckMinDataLength => 2;

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            // Any non-zero byte counts as on; only Data[1] is read.
            SwitchState = Data[1] != 0x0;

        }
    }
}
