/*
 * Defines an emulated Modbus device with fixed bus address 45, a fixed hardware code and model
 * text, and a list of emulated EB parameters. That list holds ten custom Modbus map entries for
 * indices 0 through 9, each set to 0.
 */
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;
using System.Collections.Generic;

namespace QuaviTra.NetStd.Communication.TransmissionLayer
{
    internal class TES201 : EmulationDeviceBase, IEmulationDeviceDefinition, IEBParameters
    {
        #region IEmulationDeviceDefinition

        public ushort BusAddr { get => 45; }

        public override BusProtocolType BusProtocol => BusProtocolType.Modbus;

        public ushort HWCode { get; } = 0xc0d1;
        
        public override string ModelText => "TES201";
        #endregion
        #region IEBParameters
        /// <summary>
        /// Built once per instance and exposed read-only, with the entries ordered by the index
        /// passed as the first argument.
        /// </summary>
        public IReadOnlyCollection<IEBParamEmulation> EBParameters { get; } = [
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
        #endregion
    }
}
