using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device
{
    /// <summary>
    /// Interaction logic for SensorSettingsView.xaml.
    /// </summary>
    public partial class SensorSettingsView : UserControl
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SensorSettingsView"/> class.
        /// </summary>
        public SensorSettingsView()
        {
            // InitializeComponent loads the XAML; named elements of this view are only reachable
            // after it returns, so put setup code after it.
            InitializeComponent();
        }
        #endregion
    }
}
