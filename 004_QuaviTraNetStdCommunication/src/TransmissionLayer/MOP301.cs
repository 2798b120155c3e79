using System.Collections.Generic;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;

using static QuaviTra.NetStd.Communication.Protocol.Commands.EmulationCommand;

namespace QuaviTra.NetStd.Communication.TransmissionLayer;

/// <summary>
/// Emulated MOP301 over Modbus. Address and hardware code are virtual so a derived model can change
/// them.
/// </summary>
internal class MOP301 : EmulationDeviceBase, IEmulationDeviceDefinition, IEBParameters
{
    /// <summary>
    /// This model sits at bus address 70, not 0 like the other Modbus emulations here.
    /// </summary>
    public virtual ushort BusAddr => 70;
    public override BusProtocolType BusProtocol => BusProtocolType.Modbus;

    public virtual ushort HWCode => 0xE305;
    public override string ModelText => "MOP301";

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
        new SetCustomModbusMapCmdParams( modbusTypeMap: EE31Command.GetCustomModbusMap, indexStart: 9 )
    ];

    /// <summary>
    /// Only the AB parameter pair is emulated. All constants start at zero, so the first read
    /// returns zeros until a test writes values.
    /// </summary>
    public IReadOnlyCollection<EmulationCommand> EmulatedCommands { get; } =
    [
        Create( command: new SetParamABCmdParams( aH2OConstant: 0.0f, bH2OConstant: 0.0f, aO2Constant: 0.0f, bO2Constant: 0.0f, cO2Constant: 0.0f ),
            responseCommand: new GetParamABCmdParams() )
    ];
}
