using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Dialog;

/// <summary>
/// Interaction logic for UpdateVersionDialogView.xaml.
/// </summary>
public partial class UpdateVersionDialogView : UserControl
{
    public UpdateVersionDialogView()
    {
        // The XAML holds all content; the code-behind adds no logic.
        this.InitializeComponent();
    }
}
