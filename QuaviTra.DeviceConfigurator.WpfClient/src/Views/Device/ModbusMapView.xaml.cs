/*
 * A WPF user control whose constructor only runs InitializeComponent on its XAML.
 */
using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device;

public partial class ModbusMapView : UserControl {
    public ModbusMapView() => InitializeComponent();
}
