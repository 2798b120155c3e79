/*
 * Describes an emulated Modbus device at bus address 70 with ten custom Modbus map slots, all 0,
 * and one set/get command pair. It overrides no firmware info, so it keeps whatever
 * EmulationDeviceBase supplies.
 */
using System.Collections.Generic;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;

using static QuaviTra.NetStd.Communication.Protocol.Commands.EmulationCommand;

namespace QuaviTra.NetStd.Communication.TransmissionLayer;

internal class MOP301 : EmulationDeviceBase, IEmulationDeviceDefinition, IEBParameters, IEmulationCommands
{
    /// <summary>
    /// Virtual, like HWCode, so a derived device can report a different address or hardware code.
    /// </summary>
    public virtual ushort BusAddr => 70;
    public override BusProtocolType BusProtocol => BusProtocolType.Modbus;

    public virtual ushort HWCode => 0xE305;
    public override string ModelText => "MOP301";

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
        new SetCustomModbusMapCmdParams( 9, 0 )
    ];

    /// <summary>
    /// The set command carries five float parameters, paramA to paramE, all 0.0f; the paired get
    /// command takes no arguments.
    /// </summary>
    public IReadOnlyCollection<EmulationCommand> EmulatedCommands { get; } =
    [
        Create( setCmd: new SetParamABCmdParams( paramA: 0.0f, paramB: 0.0f, paramC: 0.0f, paramD: 0.0f, paramE: 0.0f ),
            getCmd: new GetParamABCmdParams() )
    ];
}
