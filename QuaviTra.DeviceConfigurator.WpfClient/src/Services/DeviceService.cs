using QuaviTra.NetStd.Devices.Ports;

namespace QuaviTra.DeviceConfigurator.WpfClient.Services
{
    public class DeviceService
    {
        /// <summary>
        /// The ports that are currently in scan mode.
        /// </summary>
        public ISet<IDevicePort> PortsInScanMode { get; private set; } = new HashSet<IDevicePort>();

        public DeviceService()
        {
        }
    }
}
