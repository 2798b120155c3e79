namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device;

/// <summary>
/// Interaction logic for ImportExportView.xaml
/// </summary>
public partial class ImportExportView {
	/// <summary>
	/// Builds the controls declared in the XAML; no other setup happens here.
	/// </summary>
	public ImportExportView()
	{
		InitializeComponent();
	}
}
