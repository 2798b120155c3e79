using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Dialog;

/// <summary>
/// Interaction logic for ConfirmationDialogView.xaml.
/// </summary>
public partial class ConfirmationDialogView : UserControl
{
    public ConfirmationDialogView()
    {
        // The XAML holds all content; the code-behind adds no logic.
        this.InitializeComponent();
    }
}
