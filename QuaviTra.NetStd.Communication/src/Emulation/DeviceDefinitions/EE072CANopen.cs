/*
 * Describes an emulated CANopen device by fixed values: bus address 64, hardware code 1836 and its
 * model text; all other members come from EmulationDeviceBase.
 */
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.TransmissionLayer;

namespace QuaviTra.NetStd.Communication.Emulation.DeviceDefinitions
{
    internal class EE072CANopen : EmulationDeviceBase, IEmulationDeviceDefinition
    {
        public ushort BusAddr { get { return 64; } }
        public override BusProtocolType BusProtocol { get { return BusProtocolType.CANopen; } }
        public ushort HWCode { get { return 1836; } }
        public override string ModelText { get { return "EE072 CANopen"; } }
    }
}
