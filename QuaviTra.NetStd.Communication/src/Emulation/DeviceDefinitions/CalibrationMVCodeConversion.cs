/*
 * Turns a byte into an MVCode for an emulated device. Without command converters the byte is cast
 * directly; otherwise it is mapped through them, and RelH and VolFl0 both become DewPt0.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.TransmissionLayer;

namespace QuaviTra.NetStd.Communication.Emulation.DeviceDefinitions
{
    internal static class CalibrationMVCodeConversion
    {
        public static MVCode Get(IEmulationDeviceDefinition emulationDevice, byte mvCodeOrIndex)
        {
            if (emulationDevice.CmdConverters == null)
            {
                return (MVCode)mvCodeOrIndex;
            }

            var mvCode = emulationDevice.CmdConverters.MVIndexToMVCode(mvCodeOrIndex, false);

            if (mvCode == MVCode.RelH || mvCode == MVCode.VolFl0)
                mvCode = MVCode.DewPt0;

            return mvCode;
        }
    }
}
