using System.Windows.Controls;
namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device;

/// <summary>
/// Interaction logic for MeasurementAveragingView.xaml
/// </summary>
public partial class MeasurementAveragingView : UserControl {
	/// <summary>
	/// Builds the controls declared in the XAML; the page keeps no logic of its own.
	/// </summary>
	public MeasurementAveragingView()
	{
		InitializeComponent();
	}
}
