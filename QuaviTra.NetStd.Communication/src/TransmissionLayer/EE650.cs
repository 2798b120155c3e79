/*
 * Defines an emulated differential pressure transmitter that supplies no EB parameters. It does
 * not override the bus protocol, display or firmware, so the base class's values apply. It sets
 * its own command converters and lists the commands the emulation answers. One raw command frame
 * is rejected as unsupported, output 1 has a range and a measurand configuration, and reads of
 * output 2 are rejected with Invalid_Parameter.
 */
using System.Collections.Generic;
using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.NetStd.Communication.TransmissionLayer
{
    /// <summary>
    /// described in EE650_lcd.pdf version 06.12.2018
    /// Differential pressure transmitter with Modbus and IrDA interface
    /// </summary>
    internal class EE650 : EmulationDeviceBase, IEmulationDeviceDefinition, IEmulationCommands
    {
        public EE650()
        {
        }

        public ushort BusAddr => 0x41;

        /// <summary>
        /// The value is zero here, but the property stays virtual, so a subclass can report its own
        /// hardware code.
        /// </summary>
        public virtual ushort HWCode => 0;

        public override string ModelText => "EE650";

        /// <summary>
        /// A converter set with UseMVCodeInsteadOfEE31Index turned off is created once per
        /// instance, and each read returns that same object.
        /// </summary>
        public override IEECmdConverters CmdConverters { get; } = new EECmdConverters()
        {
            UseMVCodeInsteadOfEE31Index = false
        };

        /// <summary>
        /// Each entry either pairs a set command with the get command that has the same first
        /// argument, or pairs a request with the NAK error that answers it. The first entry passes
        /// a raw three-byte frame instead of a parameter object. Output 2 appears only as a
        /// rejected read, for both the range and the measurand commands.
        /// </summary>
        public virtual IReadOnlyCollection<EmulationCommand> EmulatedCommands { get; } = new EmulationCommand[]
        {
                        EmulationCommand.Create
                        (
                                   new byte[]
                                   {
                                               0x2c,
                                               0x2d,
                                               0xe6
                                   },
                                   EE31NAKError.Command_Unsupported
                        ), // GetMeasValue !
                        EmulationCommand.Create
                        (
                                   new SetOutputRangeCmdParams (1, false,  4f,  20f),
                                   new GetOutputRangeCmdParams (1, null)
                        ),
                        EmulationCommand.Create
                        (
                                   new GetOutputRangeCmdParams (2),
                                   EE31NAKError.Invalid_Parameter
                        ),
                        EmulationCommand.Create
                        (
                                   new SetOutputMeasurandAndRangeCmdParams (1, 12, 0, 20f),
                                   new GetOutputMeasurandAndRangeCmdParams (1)
                        ),
                        EmulationCommand.Create
                        (
                                   new GetOutputMeasurandAndRangeCmdParams (2),
                                   EE31NAKError.Invalid_Parameter
                        ),
        };
    }
}
