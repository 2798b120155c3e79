/*
 * A WPF user control built solely from its XAML markup at construction.
 */
using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device;

public partial class NetworkSettingsView : UserControl {
    public NetworkSettingsView() => InitializeComponent();
}
