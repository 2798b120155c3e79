/*
 * Loads the XAML layout of the device config update dialog; its constructor holds no further
 * logic.
 */
using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Dialog;

/// <summary>
/// Interaction logic for UpdateDeviceConfigDialogView.xaml.
/// </summary>
public partial class UpdateDeviceConfigDialogView : UserControl
{
    public UpdateDeviceConfigDialogView()
    {
        this.InitializeComponent();
    }
}
