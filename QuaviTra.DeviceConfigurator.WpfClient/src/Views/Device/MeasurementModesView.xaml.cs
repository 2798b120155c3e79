/*
 * Loads a WPF user control's layout from XAML; no further code-behind behaviour.
 */
using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device;

public partial class MeasurementModesView : UserControl {
    public MeasurementModesView() => InitializeComponent();
}
