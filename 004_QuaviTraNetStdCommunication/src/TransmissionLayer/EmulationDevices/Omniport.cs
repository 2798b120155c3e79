using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands;

#pragma warning disable IDE0290

namespace QuaviTra.NetStd.Communication.TransmissionLayer.EmulationDevices
{
    internal partial class Omniport : IEmulationDeviceDefinition
    {
        /// <summary>
        /// Bus address 0 matches a scan filter of 0; a null filter also includes this device.
        /// </summary>
        public ushort BusAddr => 0;

        public string DeviceName => "Omniport 40";

        public string ModelText => "OMNIPORT40";
    }
}
