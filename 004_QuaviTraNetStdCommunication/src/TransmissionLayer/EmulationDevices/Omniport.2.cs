using System.Collections.Generic;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.NetStd.Communication.TransmissionLayer.EmulationDevices
{
    /// <summary>
    /// Remaining definition members of the emulated Omniport gateway. It is answered by
    /// OmniportProtocolEmulation, not by the EE31 emulation, so it has no measurands of its own.
    /// </summary>
    internal partial class Omniport
    {
        public BusProtocolType BusProtocol => BusProtocolType.EE31Slave;

        public IEECmdConverters? CmdConverters => null;

        public EmulationFirmwareInfo Firmware => new(1000000);

        public ushort HWCode => 0;

        public bool HasDisplay => false;

        public IReadOnlyCollection<MVCode> Measurements => [];

        public ushort ModelCode => 0xFFFF;
    }
}
