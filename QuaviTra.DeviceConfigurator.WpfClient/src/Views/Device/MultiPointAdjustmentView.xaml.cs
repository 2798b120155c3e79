using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device;

/// <summary>
/// Interaction logic for MultiPointAdjustmentView.xaml.
/// </summary>
public partial class MultiPointAdjustmentView : UserControl
{
    public MultiPointAdjustmentView()
    {
        // The XAML holds all content; the code-behind adds no logic.
        this.InitializeComponent();
    }
}
