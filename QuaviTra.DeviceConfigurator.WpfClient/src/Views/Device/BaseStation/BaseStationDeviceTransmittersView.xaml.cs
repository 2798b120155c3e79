using System.Windows;
using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device.BaseStation
{
    /// <summary>
    /// Interaction logic for BaseStationDeviceTransmittersView.xaml.
    /// </summary>
    public partial class BaseStationDeviceTransmittersView : UserControl
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseStationDeviceTransmittersView"/> class.
        /// </summary>
        public BaseStationDeviceTransmittersView()
        {
            // InitializeComponent loads the XAML; named elements of this view only exist after it
            // returns, so any further setup must follow this call.
            InitializeComponent();
        }
        #endregion
    }
}
