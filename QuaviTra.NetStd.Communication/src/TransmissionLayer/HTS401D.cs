/*
 * Describes an emulated Modbus device for the emulation layer: a fixed bus address, firmware
 * revision, hardware code and model text, plus two read-only lists built once per instance.
 * EBParameters holds ten custom Modbus map slots, indexes 0 to 9, each with value 0.
 * EmulatedCommands builds its table through the statically imported EmulationCommand.Create
 * overloads. The table mixes fixed single-byte replies, set commands paired with the get command
 * for the same index or measurand, and a group of raw command codes answered with a NAK.
 * Subclasses can replace the command table, since that property is virtual.
 */
using System.Collections.Generic;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;
using QuaviTra.Measurement;
using System;

using static QuaviTra.NetStd.Communication.Protocol.Commands.EmulationCommand;

namespace QuaviTra.NetStd.Communication.TransmissionLayer;

internal class HTS401D : EmulationDeviceBase, IEmulationDeviceDefinition, IEBParameters, IEmulationCommands
{
    public ushort BusAddr => 0;
    public override BusProtocolType BusProtocol => BusProtocolType.Modbus;

    /// <summary>
    /// Expression-bodied, so each read builds a new EmulationFirmwareInfo rather than returning one
    /// shared instance.
    /// </summary>
    public override EmulationFirmwareInfo Firmware => new(fWRev: 1000008);
    public ushort HWCode => 0x402;

    public override string ModelText => "HTS401D-Dirk";

    /// <summary>
    /// The initializer runs once per object, so each device gets its own list, and with no setter
    /// the property itself cannot be reassigned.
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
    ];

    /// <summary>
    /// Virtual, unlike EBParameters, so a derived class can supply its own table. Mode indexes
    /// 0x01, 0x05 to 0x08, 0x84 and 0x94 take one-byte EE31Value values. The time entries fill
    /// UInt16 except 0x10, which is filled as UInt32, so a change to that entry must keep the wider
    /// field. The three calibration-date pairs share one fixed date. The raw-code entry answers
    /// nine command codes with Command_Unsupported. The polynomial entry passes degree 1 with two
    /// coefficients, as a first-degree polynomial has.
    /// </summary>
    public virtual IReadOnlyCollection<EmulationCommand> EmulatedCommands { get; } =
    [
        Create( cmd: new LastCommandDoneCmdParams(), response: [0x00] ),
        Create( setCmd: new SetModeConfCmdParams( modeIdx: 0x01, value: new EE31Value { Byte = 3 } ), new GetModeConfCmdParams( modeIdx: 0x01 ) ),
        Create( setCmd: new SetModeConfCmdParams( modeIdx: 0x05, value: EE31Value.Byte0 ), new GetModeConfCmdParams( modeIdx: 0x05 ) ),
        Create( setCmd: new SetModeConfCmdParams( modeIdx: 0x06, value: EE31Value.Byte0 ), new GetModeConfCmdParams( modeIdx: 0x06 ) ),

        Create( setCmd: new SetModeConfCmdParams( modeIdx: 0x07, value: new EE31Value { Byte = 99 } ), new GetModeConfCmdParams( modeIdx: 0x07 ) ),
        Create( setCmd: new SetModeConfCmdParams( modeIdx: 0x08, value: new EE31Value { Byte = 0x01 } ), new GetModeConfCmdParams( modeIdx: 0x08 ) ),
        Create( setCmd: new SetModeConfCmdParams( modeIdx: 0x84, value: EE31Value.Byte0 ), new GetModeConfCmdParams( modeIdx: 0x84 ) ),
        Create( setCmd: new SetModeConfCmdParams( modeIdx: 0x94, value: EE31Value.Byte0 ), new GetModeConfCmdParams( modeIdx: 0x94 ) ),

        Create( setCmd: new SetTimeConfCmdParams( modeIdx: 0x0A, value: new EE31Value() { UInt16 = 1200 } ), new GetTimeConfCmdParams( modeIdx: 0x0A ) ),
        Create( setCmd: new SetTimeConfCmdParams( modeIdx: 0x0B, value: new EE31Value() { UInt16 = 1200 } ), new GetTimeConfCmdParams( modeIdx: 0x0B ) ),
        Create( setCmd: new SetTimeConfCmdParams( modeIdx: 0x0E, new EE31Value() { UInt16 = 180 } ), new GetTimeConfCmdParams( modeIdx: 0x0E ) ),
        Create( setCmd: new SetTimeConfCmdParams( modeIdx: 0x0F, new EE31Value() { UInt16 = 180 } ), new GetTimeConfCmdParams( modeIdx: 0x0F ) ),
        Create( setCmd: new SetTimeConfCmdParams( modeIdx: 0x10, new EE31Value() { UInt32 = 86400 } ), new GetTimeConfCmdParams( modeIdx: 0x10 ) ),
        Create( setCmd: new SetTimeConfCmdParams( modeIdx: 0x18, new EE31Value() { UInt16 = 180 } ), new GetTimeConfCmdParams( modeIdx: 0x18 ) ),
        Create( setCmd: new SetCalibrationDateCmdParams( mvCode: MVCode.DewPoint_C, date: new DateTime( year: 2000, month: 1, day: 1 ) ), new GetCalibrationDateCmdParams( mvCode: MVCode.DewPoint_C ) ),
        Create( setCmd: new SetCalibrationDateCmdParams( mvCode: MVCode.Temperature_C, date: new DateTime( year: 2000, month: 1, day: 1 ) ), new GetCalibrationDateCmdParams( mvCode: MVCode.Temperature_C ) ),
        Create( setCmd: new SetCalibrationDateCmdParams( mvCode: MVCode.Pressure_mbar, date: new DateTime( year: 2000, month: 1, day: 1 ) ), new GetCalibrationDateCmdParams( mvCode: MVCode.Pressure_mbar ) ),
        Create( cmds: [ 0x2C, 0x2D, 0xCF, 0xA0, 0xA1, 0xA2, 0xA3, 0x4D, 0x4E ], error: EE31NAKError.Command_Unsupported ),

        Create( setCmd: new SetPolyCoefficientsCmdParams( sensorNr: 1, measurand: 1, polynomNr: 2, degree: 1, coefficients: [ 0, 1 ] ),
            getCmd: new GetPolyCoefficientsCmdParams( sensorNr: 1, measurand: 1, polynomNr: 2 ) )
    ];
}
