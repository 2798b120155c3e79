/*
 * Describes an emulated device that uses EE31Slave instead of Modbus and also keeps writable
 * state: a bulk-read index and a byte-array store keyed by integer. Its EBParameters list adds arc
 * and condensation-guard entries to the ten custom Modbus map slots. Its command table is built
 * with the fully qualified EmulationCommand.Create and mixes NAK entries, fixed replies, set/get
 * pairs and a memory-dump command.
 */
using System;
using System.Collections.Generic;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;

namespace QuaviTra.NetStd.Communication.TransmissionLayer;

internal class HTS801 : EmulationDeviceBase, IEmulationDeviceDefinition, IEmulationParameterStorage, IEBParameters, IEmulationCommands
{
    public ushort BusAddr => 0;
    public override BusProtocolType BusProtocol => BusProtocolType.EE31Slave;

    public override EmulationFirmwareInfo Firmware => new(fWRev: 1001000);
    public ushort HWCode => 0x801;

    public override string ModelText => "HTS801";

    /// <summary>
    /// Starts at 0 and changes only through its public setter; nothing in this class reads it.
    /// </summary>
    public int LastBulkReadIndex { get; set; }

    /// <summary>
    /// Settable, so the whole dictionary can be swapped out. Each value is a zero-filled array
    /// whose length fixes the entry's size: two bytes for 0x32C8 and four for 0x32C9 and 0x32CA.
    /// Any other key is absent from this default dictionary, so a plain indexer lookup on it throws
    /// KeyNotFoundException.
    /// </summary>
    public IDictionary<int, byte[]> ParameterStorage { get; set; } = new Dictionary<int, byte[]>
    {
        { 0x32C8, new byte[2] },
        { 0x32C9, new byte[4] },
        { 0x32CA, new byte[4] }
    };

    /// <summary>
    /// The arc and both condensation-guard parameter objects are created with every argument 0.
    /// </summary>
    public IReadOnlyCollection<IEBParamEmulation> EBParameters { get; } =
    [
        new SetCustomModbusMapCmdParams( 0, 0 ),
        new SetCustomModbusMapCmdParams( 1, 0 ),
        new SetCustomModbusMapCmdParams( 2, 0 ),
        new SetCustomModbusMapCmdParams( 3, 0 ),
        new SetCustomModbusMapCmdParams( 4, 0 ),
        new SetCustomModbusMapCmdParams( 5, 0 ),
        new SetCustomModbusMapCmdParams( 6, 0 ),
        new SetCustomModbusMapCmdParams( 7, 0 ),
        new SetCustomModbusMapCmdParams( 8, 0 ),
        new SetCustomModbusMapCmdParams( 9, 0 ),
        new SetArcParameterCmdParams( 0, 0, 0, 0 ),
        new SetCondensationGuardSetPointCmdParams( 0 ),
        new SetCondensationGuardParameterCmdParams( 0, 0, 0, 0 )
    ];

    /// <summary>
    /// Not virtual, unlike the HTS401D table. Command 38 is answered with Command_Unsupported,
    /// GetErrorCmdParams with a fixed five-byte reply and LastCommandDone with a single 0x00. Mode
    /// index 0x05 is the only mode entry that uses EE31Value.Byte1; the others use Byte0. The
    /// memory-dump entry gets only its command object, with no reply or error.
    /// </summary>
    public IReadOnlyCollection<EmulationCommand> EmulatedCommands { get; } =
    [
        EmulationCommand.Create( cmd: new GenericEmulationCommand( 38 ), error: EE31NAKError.Command_Unsupported ),
        EmulationCommand.Create(cmd: new GetErrorCmdParams(forService: false), response:[ 0x01, 0x0B, 0x00, 0x00, 0x00 ] ),
        EmulationCommand.Create(cmd: new LastCommandDoneCmdParams(), response: [0x00] ),
        EmulationCommand.Create(setCmd: new SetModeConfCmdParams(modeIdx: 0x02, value: EE31Value.Byte0), new GetModeConfCmdParams(modeIdx: 0x02) ),
        EmulationCommand.Create(setCmd: new SetModeConfCmdParams(modeIdx: 0x03, value: EE31Value.Byte0), new GetModeConfCmdParams(modeIdx: 0x03) ),
        EmulationCommand.Create(setCmd: new SetModeConfCmdParams(modeIdx: 0x04, value: EE31Value.Byte0), new GetModeConfCmdParams(modeIdx: 0x04) ),
        EmulationCommand.Create(setCmd: new SetModeConfCmdParams(modeIdx: 0x05, value: EE31Value.Byte1), new GetModeConfCmdParams(modeIdx: 0x05) ),
        EmulationCommand.Create(setCmd: new SetModeConfCmdParams(modeIdx: 0x21, value: EE31Value.Byte0), new GetModeConfCmdParams(modeIdx: 0x21) ),
        EmulationCommand.Create(setCmd: new SetModeConfCmdParams(modeIdx: 0x86, value: EE31Value.Byte0), new GetModeConfCmdParams(modeIdx: 0x86) ),
        EmulationCommand.Create(setCmd: new SetModeConfCmdParams(modeIdx: 0x89, value: EE31Value.Byte0), new GetModeConfCmdParams(modeIdx: 0x89) ),

        EmulationCommand.Create(cmd: new GetMemoryDumpCmdParamsEmulation() ),

        EmulationCommand.Create( setCmd: new SetCalibrationDateCmdParams( mvCode: MVCode.DewPoint_C, date: new DateTime( year: 2000, month: 1, day: 1 ) ), new GetCalibrationDateCmdParams( mvCode: MVCode.DewPoint_C ) ),
        EmulationCommand.Create( setCmd: new SetCalibrationDateCmdParams( mvCode: MVCode.Temperature_C, date: new DateTime( year: 2000, month: 1, day: 1 ) ), new GetCalibrationDateCmdParams( mvCode: MVCode.Temperature_C ) ),
        EmulationCommand.Create( setCmd: new SetCalibrationDateCmdParams( mvCode: MVCode.Pressure_mbar, date: new DateTime( year: 2000, month: 1, day: 1 ) ), new GetCalibrationDateCmdParams( mvCode: MVCode.Pressure_mbar ) )
    ];
}
