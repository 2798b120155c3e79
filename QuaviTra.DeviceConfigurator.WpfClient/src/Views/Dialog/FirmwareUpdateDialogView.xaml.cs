using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Dialog;

/// <summary>
/// Interaction logic for FirmwareUpdateDialogView.
/// </summary>
public partial class FirmwareUpdateDialogView : UserControl
{
    public FirmwareUpdateDialogView()
    {
        // The XAML holds all content; the code-behind adds no logic.
        this.InitializeComponent();
    }
}
