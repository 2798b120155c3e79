using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Dialog;

/// <summary>
/// Interaction logic for ExceptionDialogView.xaml.
/// </summary>
public partial class ExceptionDialogView : UserControl
{
    public ExceptionDialogView()
    {
        // The XAML holds all content; the code-behind adds no logic.
        this.InitializeComponent();
    }
}
