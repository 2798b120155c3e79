using System.Windows.Controls;
namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device;

/// <summary>
/// Interaction logic for LowHumidityOperationView.xaml
/// </summary>
public partial class LowHumidityOperationView : UserControl {
	/// <summary>
	/// Builds the controls declared in the XAML; the page keeps no logic of its own.
	/// </summary>
	public LowHumidityOperationView()
	{
		InitializeComponent();
	}
}
