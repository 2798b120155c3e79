using System.Windows;
using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device.BaseStation
{
    /// <summary>
    /// Interaction logic for BaseStationTransmitterItemView.xaml.
    /// </summary>
    public partial class BaseStationTransmitterItemView : UserControl
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseStationTransmitterItemView"/> class.
        /// </summary>
        public BaseStationTransmitterItemView()
        {
            // InitializeComponent loads the XAML, so named elements of this view are reachable
            // only after this call; put setup code after it.
            InitializeComponent();
        }

        #endregion
    }
}
