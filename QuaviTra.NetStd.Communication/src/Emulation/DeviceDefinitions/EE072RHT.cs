/*
 * Describes an emulated Modbus device at bus address 234 with hardware code 57458. EE074 reports
 * the same hardware code, so the two differ only by address and model text.
 */
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.TransmissionLayer;

namespace QuaviTra.NetStd.Communication.Emulation.DeviceDefinitions
{
    internal class EE072RHT : EmulationDeviceBase, IEmulationDeviceDefinition
    {
        public ushort BusAddr { get { return 234; } }
        public override BusProtocolType BusProtocol { get { return BusProtocolType.Modbus; } }
        public ushort HWCode { get { return 57458; } }
        public override string ModelText { get { return "EE072RHT"; } }
    }
}
