using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device;
/// <summary>
/// Interaction logic for InterfaceSettingsView.xaml
/// </summary>
public partial class InterfaceSettingsView : UserControl {
	/// <summary>
	/// Builds the controls declared in the XAML; the page keeps no logic of its own.
	/// </summary>
	public InterfaceSettingsView()
	{
		InitializeComponent();
	}
}
