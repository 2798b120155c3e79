/*
 * A WPF user control with behaviour defined entirely by its XAML markup.
 */
using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device;

public partial class OutputSimulationView : UserControl {
    public OutputSimulationView() => InitializeComponent();
}
