/*
 * Loads the XAML layout of the measurand value selection control; its constructor adds no logic of
 * its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device;

/// <summary>
/// Interaction logic for AdjustmentMeasurandValueSelectionView.xaml.
/// </summary>
public partial class AdjustmentMeasurandValueSelectionView : UserControl
{
    public AdjustmentMeasurandValueSelectionView()
    {
        this.InitializeComponent();
    }
}
