/*
 * Loads the XAML layout of the offset adjustment state control; its constructor holds no other
 * logic.
 */
using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device;

/// <summary>
/// Interaction logic for OffsetAdjustmentStateView.xaml.
/// </summary>
public partial class OffsetAdjustmentStateView : UserControl
{
    public OffsetAdjustmentStateView()
    {
        this.InitializeComponent();
    }
}
