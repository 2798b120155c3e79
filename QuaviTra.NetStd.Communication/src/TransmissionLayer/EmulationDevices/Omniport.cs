using System.Collections.Generic;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands;

#pragma warning disable IDE0290

namespace QuaviTra.NetStd.Communication.TransmissionLayer.EmulationDevices
{
    /// <summary>
    /// The emulated Omniport gateway. It is answered by OmniportProtocolEmulation, not by the
    /// EE31 emulation, so it has no measurands of its own.
    /// </summary>
    internal partial class Omniport : IEmulationDeviceDefinition
    {
        /// <summary>
        /// Bus address 0 matches a scan filter of 0; a null filter also includes this device.
        /// </summary>
        public ushort BusAddr => 0;

        public string DeviceName => "Omniport 40";

        public string ModelText => "OMNIPORT40";

        public BusProtocolType BusProtocol => BusProtocolType.EE31Slave;

        public IEECmdConverters? CmdConverters => null;

        public EmulationFirmwareInfo Firmware => new(1000000);

        public ushort HWCode => 0;

        public bool HasDisplay => false;

        public IReadOnlyCollection<MVCode> Measurements => [];

        public ushort ModelCode => 0xFFFF;
    }
}
