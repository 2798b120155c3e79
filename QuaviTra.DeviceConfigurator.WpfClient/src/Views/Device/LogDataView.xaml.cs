using System.Windows.Controls;
namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device;

/// <summary>
/// Interaction logic for LogDataView.xaml
/// </summary>
public partial class LogDataView : UserControl {
	/// <summary>
	/// Builds the controls declared in the XAML; no other setup happens here.
	/// </summary>
	public LogDataView()
	{
		InitializeComponent();
	}
}
