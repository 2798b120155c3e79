/*
 * Decodes the reply for an output's configuration by switching on the mode byte at Data[1] and
 * handing the whole reply to the matching configuration type for parsing. At most one of Inactive,
 * AnalogOut, RelayOut or PulseOut is set, and the others keep their defaults. A mode that is
 * unknown, or a sub-parse that fails, marks the result invalid instead of throwing.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// EE31 command 45.<br />
    /// Gets the current configuration of an output.
    /// </summary>
    public class GetOutputConfigCmdResult : EECmdResultBase
    {
        /// <summary>
        /// This is true only when the mode byte is Inactive; no configuration object is created in
        /// that case.
        /// </summary>
        public bool Inactive { get; private set; }

        public OutputConfig_Analog AnalogOut { get; private set; }

        public OutputConfig_Pulse PulseOut { get; private set; }

        public OutputConfig_Relay RelayOut { get; private set; }

        /// <summary>
        /// Two bytes are required so that the mode byte at Data[1] can be read.
        /// </summary>
        internal override int? CheckMinDataLength => 2;

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            var mode = (OutputMode)this.Data[1];
            switch (mode)
            {
                case OutputMode.Inactive:
                    this.Inactive = true;
                    break;

                case OutputMode.Current:
                case OutputMode.Voltage:
                    // Current and Voltage share one analog parser, which receives the mode so it
                    // can tell them apart. If parsing fails, AnalogOut stays null and Code becomes
                    // InvalidResult.
                    OutputConfig_Analog analog = new OutputConfig_Analog(mode, this.Data);
                    if (analog.InterpretResult(reverseByteOrder, cmdConv, cmdParams))
                    {
                        this.AnalogOut = analog;
                    }
                    else
                    {
                        this.Code = EECmdResultCode.InvalidResult;
                    }

                    break;

                case OutputMode.Relay_Hysteresis:
                case OutputMode.Relay_Window:
                case OutputMode.Relay_ErrorIndication:
                    // The three relay modes share one parser that receives the specific mode. If
                    // parsing fails, RelayOut stays null.
                    OutputConfig_Relay relay = new OutputConfig_Relay(mode, this.Data);
                    if (relay.InterpretResult(reverseByteOrder, cmdConv, cmdParams))
                    {
                        this.RelayOut = relay;
                    }
                    else
                    {
                        this.Code = EECmdResultCode.InvalidResult;
                    }

                    break;

                case OutputMode.Pulse:
                    OutputConfig_Pulse pulse = new OutputConfig_Pulse(mode, this.Data);
                    if (pulse.InterpretResult(reverseByteOrder, cmdConv, cmdParams))
                    {
                        this.PulseOut = pulse;
                    }
                    else
                    {
                        this.Code = EECmdResultCode.InvalidResult;
                    }

                    break;

                // A mode byte outside the known OutputMode cases leaves every property unset and
                // marks the result invalid.
                default:
                    this.Code = EECmdResultCode.InvalidResult;
                    break;
            }
        }
    }
}
