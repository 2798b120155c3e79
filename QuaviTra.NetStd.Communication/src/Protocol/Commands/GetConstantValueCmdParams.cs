using System;
using QuaviTra.DataTypeConverter;
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// EE31 command 231.<br />
    /// Reads configuration of a particular output.
    /// </summary>
    public class GetConstantValueCmdParams : EmulationGetCmdParamMatchBase<GetConstantValueCmdResult>
    {
        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="outputNr">1, 2, 3 ...</param>
        public GetConstantValueCmdParams(byte outputNr)
            : base(231, new[] { outputNr, (byte)0 })
        {
            // Outputs are numbered from 1. This check runs only after the base constructor has
            // already received the output number.
            if (outputNr < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(outputNr), "Value must be >0");
            }
        }
    }

    /// <summary>
    /// EE31 command 231.<br />
    /// Sets configuration for a particular output.
    /// </summary>
    public class SetConstantValueCmdParamsBase : EmulationSetCmdParamMatchBase<EECmdResultBase>
    {
        /// <summary>
        /// Mode must be 1, 2 or 3, and outputs start at 1.
        /// </summary>
        protected internal SetConstantValueCmdParamsBase(byte outputNr, byte mode, byte mvCode, float value)
            : base(231)
        {
            if (outputNr < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(outputNr), "Value must be >0");
            }

            if (mode < 1 || mode > 3)
            {
                throw new ArgumentOutOfRangeException(nameof(mode), "Only values 1, 2 or 3 allowed");
            }

            // The 7-byte payload is output, mode, MV code, and a 4-byte float at offset 3.
            this.CmdData = new byte[7];
            this.CmdData[0] = outputNr;
            this.CmdData[1] = mode;
            this.CmdData[2] = mvCode;
            ByteConverter.CopyToArray(value, this.CmdData, 3);
        }

        /// <summary>
        /// A get frame carries 0 in byte 1 where a set carries its mode (1..3), so only a payload
        /// with a mode is taken as a set.
        /// </summary>
        public override bool IsMatching(byte[] cmdPayload) => base.IsMatching(cmdPayload) && cmdPayload.Length > 1 && cmdPayload[1] != 0;
    }

    /// <summary>
    /// EE31 command 231.<br />
    /// Sets configuration for a particular output.
    /// </summary>
    public class SetConstantValueCmdParams_MV : SetConstantValueCmdParamsBase
    {
        /// <summary>
        /// The MVCode is narrowed to a single byte in the payload.
        /// </summary>
        public SetConstantValueCmdParams_MV(byte outputNr, MVCode mvCode, float constValue, byte mode = 1)
            : base(outputNr, mode, (byte)mvCode, constValue)
        {
        }
    }

    /// <summary>
    /// EE31 command 231.<br />
    /// Sets configuration for a particular output.
    /// </summary>
    public class SetConstantValueCmdParams_Off : SetConstantValueCmdParamsBase
    {
        /// <summary>
        /// Sends mode 1, MV code 0 and value 0 for the given output.
        /// </summary>
        public SetConstantValueCmdParams_Off(byte outputNr)
            : base(outputNr, 1, 0, 0f)
        {
        }
    }

    /// <summary>
    /// EE31 command 231.<br />
    /// Sets configuration for a particular output.
    /// </summary>
    public class SetConstantValueCmdParams_Output : SetConstantValueCmdParamsBase
    {
        /// <summary>
        /// Sends MV code 0xFF together with the constant value.
        /// </summary>
        public SetConstantValueCmdParams_Output(byte outputNr, float constValue, byte mode = 1)
            : base(outputNr, mode, 0xFF, constValue)
        {
        }
    }
}
