/*
 * Code-behind whose constructor only loads the control's XAML-declared content.
 */
using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device;

public partial class CustomModbusMapView : UserControl {

	public CustomModbusMapView()
	{
		InitializeComponent();
	}
}
