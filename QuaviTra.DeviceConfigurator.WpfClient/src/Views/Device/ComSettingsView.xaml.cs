using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device;
/// <summary>
/// Interaction logic for ComSettingsView.xaml
/// </summary>
public partial class ComSettingsView : UserControl {
	/// <summary>
	/// Builds the controls declared in the XAML; no other setup happens here.
	/// </summary>
	public ComSettingsView()
	{
		InitializeComponent();
	}		
}
