using System.Windows.Controls;
namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device;

/// <summary>
/// Interaction logic for MeasurementIntervalsView.xaml
/// </summary>
public partial class MeasurementIntervalsView : UserControl {
	/// <summary>
	/// Builds the controls declared in the XAML; the page keeps no logic of its own.
	/// </summary>
	public MeasurementIntervalsView()
	{
		InitializeComponent();
	}
}
