using System.Windows;
using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device.BaseStation
{
    /// <summary>
    /// Interaction logic for BaseStationDeviceProbesView.xaml.
    /// </summary>
    public partial class BaseStationDeviceProbesView : UserControl
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseStationDeviceProbesView"/> class.
        /// </summary>
        public BaseStationDeviceProbesView()
        {
            // InitializeComponent loads the XAML, so named elements of this view are only
            // available after it returns; add further setup below this call.
            InitializeComponent();
        }

        #endregion
    }
}
