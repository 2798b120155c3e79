/*
 * Defines the fallback EE31 slave model that the factory returns when no discovered definition
 * matches a bus address or model text. The factory's discovery skips this type. It answers at bus
 * address 0xFF, exposes no EB parameters and emulates a fixed list of paired set/get commands.
 */
namespace QuaviTra.NetStd.Communication.TransmissionLayer;

using System.Collections.Generic;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;

internal class Generic : EmulationDeviceBase, IEmulationDeviceDefinition, IEBParameters, IEmulationCommands
{
    public override BusProtocolType BusProtocol => BusProtocolType.EE31Slave;

    /// <summary>
    /// Each read builds a new instance, and all three revisions are passed explicitly, so none
    /// falls back to the main revision.
    /// </summary>
    public override EmulationFirmwareInfo Firmware => new(1000000, 1001001, 1001000, 1234, 80);

    public ushort BusAddr => 0xFF;

    public ushort HWCode => 0;

    public override ushort ModelCode => 0;

    public override string ModelText => "EE31 Device";

    public IReadOnlyCollection<IEBParamEmulation> EBParameters { get; } = [];

    /// <summary>
    /// Each entry pairs a set command with the get command that reads the same setting back. The
    /// four ambient-condition pairs cover first arguments 0 and 1 crossed with third arguments 1
    /// and 2, and all other pairs take no get arguments.
    /// </summary>
    public IReadOnlyCollection<EmulationCommand> EmulatedCommands { get; } =
    [
        EmulationCommand.Create(
        new SetAmbientConditionsCmdParams(0, 1, 1, 0.0f),
        new GetAmbientConditionsCmdParams(0, 1, 1)),

        EmulationCommand.Create(
        new SetAmbientConditionsCmdParams(1, 1, 1, 0.0f),
        new GetAmbientConditionsCmdParams(1, 1, 1)),

        EmulationCommand.Create(
        new SetAmbientConditionsCmdParams(0, 1, 2, 0.0f),
        new GetAmbientConditionsCmdParams(0, 1, 2)),

        EmulationCommand.Create(
        new SetAmbientConditionsCmdParams(1, 1, 2, 0.0f),
        new GetAmbientConditionsCmdParams(1, 1, 2)),

        EmulationCommand.Create(
        new SetTemperatureOffsetGainCmdParams(0f, 0.1f),
        new GetTemperatureOffsetGainCmdParams()),

        EmulationCommand.Create(
        new SetCalibrationCycleTimeCmdParams(0),
        new GetCalibrationCycleTimeCmdParams()),

        EmulationCommand.Create(
        new SetOutputFreezeTimeCmdParams(0),
        new GetOutputFreezeTimeCmdParams())
    ];
}
