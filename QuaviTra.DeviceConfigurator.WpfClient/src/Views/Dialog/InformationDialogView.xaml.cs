using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Dialog;

/// <summary>
/// Interaction logic for InformationDialogView.xaml.
/// </summary>
public partial class InformationDialogView : UserControl
{
    public InformationDialogView()
    {
        // The XAML holds all content; the code-behind adds no logic.
        this.InitializeComponent();
    }
}
