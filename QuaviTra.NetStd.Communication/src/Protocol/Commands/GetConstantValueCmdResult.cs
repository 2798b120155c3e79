using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// EE31 command 231.<br />
    /// Data: [mode/status, MV code, float value]. MV code 0 means off
    /// (SetConstantValueCmdParams_Off), 0xFF a value of the output signal
    /// (SetConstantValueCmdParams_Output), any other a value of that measurand
    /// (SetConstantValueCmdParams_MV).
    /// </summary>
    public class GetConstantValueCmdResult : EECmdResultBase
    {
        /// <summary>
        /// True when a constant value is output
        /// </summary>
        public bool Enabled { get; private set; }

        /// <summary>
        /// True when the value is given in the measurand, false when in the output signal
        /// </summary>
        public bool UseOutputMV { get; private set; }

        /// <summary>
        /// The constant value
        /// </summary>
        public float Value { get; private set; }

        internal override int? CheckMinDataLength => 6;

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            this.Enabled = this.Data[1] != 0;
            this.UseOutputMV = this.Data[1] != 0 && this.Data[1] != 0xFF;
            this.Value = ByteConverter.ToFloat(this.Data, 2, reverseByteOrder);
        }
    }
}
