/*
 * Pairs a port name with one menu port setting, with no logic of its own.
 */
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels;

namespace QuaviTra.DeviceConfigurator.WpfClient.Settings
{
    public class PortMenuPortSetting
    {
        public string Port { get; set; }

        public MenuPortSetting MenuPortSetting { get; set; }
    }
}
