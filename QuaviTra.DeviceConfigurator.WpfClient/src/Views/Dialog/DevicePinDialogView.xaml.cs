using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Dialog;

/// <summary>
/// Interaction logic for DevicePinDialogView.xaml.
/// </summary>
public partial class DevicePinDialogView : UserControl
{
    public DevicePinDialogView()
    {
        // The XAML holds all content; the code-behind adds no logic.
        this.InitializeComponent();
    }
}
