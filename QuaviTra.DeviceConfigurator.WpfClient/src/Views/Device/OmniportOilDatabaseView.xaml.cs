/*
 * A WPF user control; its constructor only loads the matching XAML layout.
 */
using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device;

public partial class OmniportOilDatabaseView : UserControl {
    public OmniportOilDatabaseView() => InitializeComponent();
}
