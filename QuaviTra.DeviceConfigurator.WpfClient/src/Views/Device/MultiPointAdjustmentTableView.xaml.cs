/*
 * Loads the XAML layout of the multi-point adjustment table; its constructor only runs
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device;

/// <summary>
/// Interaction logic for MultiPointAdjustmentTableView.xaml.
/// </summary>
public partial class MultiPointAdjustmentTableView : UserControl
{
    public MultiPointAdjustmentTableView()
    {
        this.InitializeComponent();
    }
}
