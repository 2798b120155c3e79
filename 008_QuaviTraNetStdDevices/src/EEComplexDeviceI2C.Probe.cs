using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices
{
    internal partial class EEComplexDeviceI2C
    {
    }
}
