using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device;

/// <summary>
/// Interaction logic for DeviceInfoView.xaml
/// </summary>
public partial class DeviceInfoView : UserControl {
	/// <summary>
	/// Builds the controls declared in the XAML; no other setup happens here.
	/// </summary>
	public DeviceInfoView()
	{
		InitializeComponent();
	}
}
