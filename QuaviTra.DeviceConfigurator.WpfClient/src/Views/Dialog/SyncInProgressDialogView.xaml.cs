using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Dialog;

/// <summary>
/// Interaction logic for SyncInProgressDialogView.xaml.
/// </summary>
public partial class SyncInProgressDialogView : UserControl
{
    public SyncInProgressDialogView()
    {
        // The XAML holds all content; the code-behind adds no logic.
        this.InitializeComponent();
    }
}
