using System.Windows.Controls;
namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device;

/// <summary>
/// Interaction logic for StatusInformationView.xaml
/// </summary>
public partial class StatusInformationView : UserControl {
	/// <summary>
	/// Builds the controls declared in the XAML; the page keeps no logic of its own.
	/// </summary>
	public StatusInformationView()
	{
		InitializeComponent();
	}
}
