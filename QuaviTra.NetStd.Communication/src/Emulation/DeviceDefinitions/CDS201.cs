/*
 * Defines an emulated Modbus device by fixed values: bus address, hardware code and model text.
 * Through IEBParameters it also supplies a read-only list of ten parameter entries.
 */
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;
using QuaviTra.NetStd.Communication.TransmissionLayer;
using System.Collections.Generic;

namespace QuaviTra.NetStd.Communication.Emulation.DeviceDefinitions
{
    internal class CDS201 : EmulationDeviceBase, IEmulationDeviceDefinition, IEBParameters
    {
        public ushort BusAddr { get { return 45; } }
        public override BusProtocolType BusProtocol { get { return BusProtocolType.Modbus; } }
        public ushort HWCode { get { return 49361; } }
        public override string ModelText { get { return "CDS201"; } }

        /// <summary>
        /// Holds ten entries whose first arguments run 0 through 9, each with a second argument of
        /// 0. The array is built once per instance when the object is constructed.
        /// </summary>
        public IReadOnlyCollection<IEBParamEmulation> EBParameters { get; }
            = new IEBParamEmulation[]
            {
                new SetCustomModbusMapCmdParams(0, 0),
                new SetCustomModbusMapCmdParams(1, 0),
                new SetCustomModbusMapCmdParams(2, 0),
                new SetCustomModbusMapCmdParams(3, 0),
                new SetCustomModbusMapCmdParams(4, 0),
                new SetCustomModbusMapCmdParams(5, 0),
                new SetCustomModbusMapCmdParams(6, 0),
                new SetCustomModbusMapCmdParams(7, 0),
                new SetCustomModbusMapCmdParams(8, 0),
                new SetCustomModbusMapCmdParams(9, 0),
            };
    }
}
