/*
 * Emulates an EE210A by reusing EE212A, overriding only the model text and the emulated command
 * list.
 */
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;
using QuaviTra.NetStd.Communication.TransmissionLayer;
using System.Collections.Generic;

namespace QuaviTra.NetStd.Communication.Emulation.DeviceDefinitions
{
    internal class EE210A : EE212A
    {
        public override string ModelText => "EE210A";

        /// <summary>
        /// Being an override, this list is the one reported in place of the base class's list. The
        /// first entry answers one raw four-byte command with a Command_Unsupported NAK. The other
        /// entries each pair a Set parameter object with a Get parameter object: output ranges,
        /// measurands and constant values for first arguments 1 and 2, plus one display entry with
        /// Normal orientation.
        /// </summary>
        public override IReadOnlyCollection<EmulationCommand> EmulatedCommands { get; } = new[]
        {
            EmulationCommand.Create(new byte[]{ 0x2C, 0x2D, 0xE6, 0xCF }, EE31NAKError.Command_Unsupported),
            EmulationCommand.Create(new SetOutputRangeCmdParams(1, true, 0, 10), new GetOutputRangeCmdParams(1)),
            EmulationCommand.Create(new SetOutputRangeCmdParams(2, true, 0, 10), new GetOutputRangeCmdParams(2)),
            EmulationCommand.Create(new SetOutputMeasurandAndRangeCmdParams(1, 1, -50, 100), new GetOutputMeasurandAndRangeCmdParams(1)),
            EmulationCommand.Create(new SetOutputMeasurandAndRangeCmdParams(2, 10, 0, 100), new GetOutputMeasurandAndRangeCmdParams(2)),
            EmulationCommand.Create(new SetConstantValueCmdParams_Off(1), new GetConstantValueCmdParams(1)),
            EmulationCommand.Create(new SetConstantValueCmdParams_Off(2), new GetConstantValueCmdParams(2)),
            EmulationCommand.Create(new SetDisplayDetailsCmdParams(null, null, null, DisplayOrientation.Normal), new GetDisplayDetailsCmdParams())
        };
    }
}
