namespace QuaviTra.NetStd.Communication.TransmissionLayer;

using System.Collections.Generic;
using System.Text;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// An EE680 made in week 20 of 2025 with the old temperature range 0..50, which the configuration
/// update applied on connect widens to -20..70.
/// </summary>
internal class EE680 : EmulationDeviceBase, IEmulationDeviceDefinition, IEmulationCommands
{
    public ushort BusAddr => 0x44; // 68

    public ushort HWCode => 0xE680;

    public override string ModelText => "EE680";

    public IReadOnlyCollection<EmulationCommand> EmulatedCommands { get; } =
    [
        EmulationCommand.Create(new GenericEmulationCommand(0x61), Encoding.ASCII.GetBytes("252000012345")),
        EmulationCommand.Create(new SetFactoryLimitsCmdParams(0, MVCode.Temperature, 0, 50), new GetFactoryLimitsCmdParams(0, MVCode.Temperature)),
    ];
}
