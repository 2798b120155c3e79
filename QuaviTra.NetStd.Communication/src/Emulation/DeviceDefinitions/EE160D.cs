/*
 * Describes an emulated Modbus device at bus address 245 with hardware code 0; its reported model
 * text is EE160D2, and its remaining members come from EmulationDeviceBase.
 */
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.TransmissionLayer;

namespace QuaviTra.NetStd.Communication.Emulation.DeviceDefinitions
{
    internal class EE160D : EmulationDeviceBase, IEmulationDeviceDefinition
    {
        public ushort BusAddr { get { return 245; } }
        public override BusProtocolType BusProtocol { get { return BusProtocolType.Modbus; } }
        public ushort HWCode { get { return 0; } }
        public override string ModelText { get { return "EE160D2"; } }
    }
}
