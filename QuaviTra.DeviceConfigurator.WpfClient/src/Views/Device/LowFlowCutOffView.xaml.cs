using System.Windows.Controls;
namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device;

/// <summary>
/// Interaction logic for LowFlowCutOffView.xaml
/// </summary>
public partial class LowFlowCutOffView : UserControl {
	/// <summary>
	/// Builds the controls declared in the XAML; no other setup happens here.
	/// </summary>
	public LowFlowCutOffView()
	{
		InitializeComponent();
	}
}
