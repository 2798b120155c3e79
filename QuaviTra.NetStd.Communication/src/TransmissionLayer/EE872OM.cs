namespace QuaviTra.NetStd.Communication.TransmissionLayer;

using System.Collections.Generic;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// An EE872OM whose sensor module (firmware 1.0.1) still has the heater output level 150, which
/// the configuration update offered on connect sets to 100.
/// </summary>
internal class EE872OM : EmulationDeviceBase, IEmulationDeviceDefinition, IEmulationCommands
{
    public ushort BusAddr => 0xED; // 237

    public override EmulationFirmwareInfo Firmware => new(1000006, fwRevSlave: 1000001);

    public ushort HWCode => 14099;

    public override string ModelText => "EE872OM";

    public IReadOnlyCollection<EmulationCommand> EmulatedCommands { get; } =
    [
        EmulationCommand.Create(new SetModeConfCmdParams(131, new EE31Value { Byte = 150 }), new GetModeConfCmdParams(131)),
    ];
}
