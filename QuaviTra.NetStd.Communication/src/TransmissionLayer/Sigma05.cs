#if !DRIVER_GEN2
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;

namespace QuaviTra.NetStd.Communication.TransmissionLayer;

internal class Sigma05 : EmulationDeviceBase, IEmulationDeviceDefinition
{
    public ushort BusAddr => 1;
    public override BusProtocolType BusProtocol => BusProtocolType.ModbusMaster;
    public override bool HasDisplay => true;

    public ushort HWCode => 0x1CD1;

    public override string ModelText => "Sigma 05";
}
#endif
