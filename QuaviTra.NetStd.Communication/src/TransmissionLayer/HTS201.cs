/*
 * Describes the HTS201 model as a Modbus device at bus address 0x2D with ten custom Modbus map EB
 * parameters, for indices 0 to 9. Apart from address, hardware code and model text, it matches
 * HTP501.
 */
namespace QuaviTra.NetStd.Communication.TransmissionLayer;

using System.Collections.Generic;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;

internal class HTS201 : EmulationDeviceBase, IEmulationDeviceDefinition, IEBParameters
{
    public ushort BusAddr => 0x2D; // 45

    public override BusProtocolType BusProtocol => BusProtocolType.Modbus;

    public ushort HWCode => 49361;

    public override string ModelText => "HTS201";

    /// <summary>
    /// The entries are created with the instance. Since the factory keeps cached definitions, the
    /// same entries reach every later lookup of this model.
    /// </summary>
    public IReadOnlyCollection<IEBParamEmulation> EBParameters { get; } =
    [
        new SetCustomModbusMapCmdParams(0, 0),
        new SetCustomModbusMapCmdParams(1, 0),
        new SetCustomModbusMapCmdParams(2, 0),
        new SetCustomModbusMapCmdParams(3, 0),
        new SetCustomModbusMapCmdParams(4, 0),
        new SetCustomModbusMapCmdParams(5, 0),
        new SetCustomModbusMapCmdParams(6, 0),
        new SetCustomModbusMapCmdParams(7, 0),
        new SetCustomModbusMapCmdParams(8, 0),
        new SetCustomModbusMapCmdParams(9, 0)
    ];
}
