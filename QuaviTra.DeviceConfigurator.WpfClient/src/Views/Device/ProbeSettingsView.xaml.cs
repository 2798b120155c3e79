using System.Windows;
using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device
{
    /// <summary>
    /// Interaction logic for ProbeSettingsView.xaml.
    /// </summary>
    public partial class ProbeSettingsView : UserControl
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ProbeSettingsView"/> class.
        /// </summary>
        public ProbeSettingsView()
        {
            // InitializeComponent loads the XAML, so no named element of this view exists before
            // it returns; any code referring to them must come after.
            InitializeComponent();
        }

        #endregion
    }
}
