/*
 * Reuses EE212B with its own model text; every read of Firmware builds a fresh
 * EmulationFirmwareInfo from 1005000.
 */
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.TransmissionLayer;

namespace QuaviTra.NetStd.Communication.Emulation.DeviceDefinitions
{
    internal class EE210B : EE212B
    {
        public override EmulationFirmwareInfo Firmware =>
            new EmulationFirmwareInfo(1005000);
        public override string ModelText => "EE210B";
    }
}
