using System;
using System.Collections.Generic;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;

namespace QuaviTra.NetStd.Communication.TransmissionLayer;

/// <summary>
/// Emulated HTS801 on the EE31 slave protocol. It also keeps raw parameter bytes, so reads can
/// return what a test wrote.
/// </summary>
internal class HTS801 : EmulationDeviceBase, IEmulationDeviceDefinition, IEmulationParameterStorage, IEBParameters
{
    public ushort BusAddr => 0;
    public override BusProtocolType BusProtocol => BusProtocolType.EE31Slave;

    public override EmulationFirmwareInfo Firmware => new(typeCode: 1001000);
    public ushort HWCode => 0x801;

    public override string ModelText => "HTS801";

    /// <summary>
    /// Settable position of the last bulk read, kept on the device so successive reads can continue
    /// from it.
    /// </summary>
    public int LastBulkReadIndex { get; set; }

    /// <summary>
    /// Keys are parameter addresses and values their raw bytes, starting zeroed; the array length
    /// sets how many bytes each address holds (2, 4 and 4).
    /// </summary>
    public IDictionary<int, byte[]> ParameterStorage { get; set; } = new Dictionary<int, byte[]>
    {
        { 0x32C8, new byte[2] },
        { 0x32C9, new byte[4] },
        { 0x32CA, new byte[4] }
    };

    /// <summary>
    /// Besides the ten map slots, this model also emulates the arc and condensation-guard
    /// parameters.
    /// </summary>
    public IReadOnlyCollection<IEBParamEmulation> EBParameters { get; } =
    [
        new SetCustomModbusMapCmdParams( modbusTypeMap: EE31Command.GetCustomModbusMap, indexStart: 0 ),
        new SetCustomModbusMapCmdParams( modbusTypeMap: EE31Command.GetCustomModbusMap, indexStart: 1 ),
        new SetCustomModbusMapCmdParams( modbusTypeMap: EE31Command.GetCustomModbusMap, indexStart: 2 ),
        new SetCustomModbusMapCmdParams( modbusTypeMap: EE31Command.GetCustomModbusMap, indexStart: 3 ),
        new SetCustomModbusMapCmdParams( modbusTypeMap: EE31Command.GetCustomModbusMap, indexStart: 4 ),
        new SetCustomModbusMapCmdParams( modbusTypeMap: EE31Command.GetCustomModbusMap, indexStart: 5 ),
        new SetCustomModbusMapCmdParams( modbusTypeMap: EE31Command.GetCustomModbusMap, indexStart: 6 ),
        new SetCustomModbusMapCmdParams( modbusTypeMap: EE31Command.GetCustomModbusMap, indexStart: 7 ),
        new SetCustomModbusMapCmdParams( modbusTypeMap: EE31Command.GetCustomModbusMap, indexStart: 8 ),
        new SetCustomModbusMapCmdParams( modbusTypeMap: EE31Command.GetCustomModbusMap, indexStart: 9 ),
        new SetArcParameterCmdParams(),
        new SetCondensationGuardSetPointCmdParams(),
        new SetCondensationGuardParameterCmdParams()
    ];

    public IReadOnlyCollection<EmulationCommand> EmulatedCommands { get; } =
    [
        EmulationCommand.Create( command: new GenericEmulationCommand( 38 ), responseError: EE31NAKError.GeneralError ),
        EmulationCommand.Create(command: new GetErrorCmdParams(firstReadOnly: false), responseValue:[ 0x01, 0x0B, 0x00, 0x00, 0x00 ] ),
        EmulationCommand.Create(command: new LastCommandDoneCmdParams(), responseValue: [0x00] ),
        EmulationCommand.Create(command: new SetModeConfCmdParams(selector: 0x02, value: EE31Value.Byte0), new GetModeConfCmdParams(selector: 0x02) ),
        EmulationCommand.Create(command: new SetModeConfCmdParams(selector: 0x03, value: EE31Value.Byte0), new GetModeConfCmdParams(selector: 0x03) ),
        EmulationCommand.Create(command: new SetModeConfCmdParams(selector: 0x04, value: EE31Value.Byte0), new GetModeConfCmdParams(selector: 0x04) ),
        EmulationCommand.Create(command: new SetModeConfCmdParams(selector: 0x05, value: EE31Value.Byte1), new GetModeConfCmdParams(selector: 0x05) ),
        EmulationCommand.Create(command: new SetModeConfCmdParams(selector: 0x21, value: EE31Value.Byte0), new GetModeConfCmdParams(selector: 0x21) ),
        EmulationCommand.Create(command: new SetModeConfCmdParams(selector: 0x86, value: EE31Value.Byte0), new GetModeConfCmdParams(selector: 0x86) ),
        EmulationCommand.Create(command: new SetModeConfCmdParams(selector: 0x89, value: EE31Value.Byte0), new GetModeConfCmdParams(selector: 0x89) ),

        EmulationCommand.Create(command: new GetMemoryDumpCmdParamsEmulation() ),

        EmulationCommand.Create( command: new SetCalibrationDateCmdParams( mvCode: MVCode.DewPoint_C, calDate: new DateTime( year: 2000, month: 1, day: 1 ) ), new GetCalibrationDateCmdParams( mvCode: MVCode.DewPoint_C ) ),
        EmulationCommand.Create( command: new SetCalibrationDateCmdParams( mvCode: MVCode.Temperature_C, calDate: new DateTime( year: 2000, month: 1, day: 1 ) ), new GetCalibrationDateCmdParams( mvCode: MVCode.Temperature_C ) ),
        EmulationCommand.Create( command: new SetCalibrationDateCmdParams( mvCode: MVCode.Pressure_mbar, calDate: new DateTime( year: 2000, month: 1, day: 1 ) ), new GetCalibrationDateCmdParams( mvCode: MVCode.Pressure_mbar ) )
    ];
}
