/*
 * Describes an emulated Modbus device at bus address 233. It shares hardware code 57458 with
 * EE072RHT, and its other members come from EmulationDeviceBase.
 */
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.TransmissionLayer;

namespace QuaviTra.NetStd.Communication.Emulation.DeviceDefinitions
{
    internal class EE074 : EmulationDeviceBase, IEmulationDeviceDefinition
    {
        public ushort BusAddr { get { return 233; } }
        public override BusProtocolType BusProtocol { get { return BusProtocolType.Modbus; } }
        public ushort HWCode { get { return 57458; } }
        public override string ModelText { get { return "EE074"; } }
    }
}
