using System.Windows;
using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device
{
    /// <summary>
    /// Interaction logic for WaterContentParamsView.xaml.
    /// </summary>
    public partial class WaterContentParamsView : UserControl
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="WaterContentParamsView"/> class.
        /// </summary>
        public WaterContentParamsView()
        {
            // InitializeComponent loads the XAML, so named elements of this view are only
            // reachable after it returns; place further setup after it.
            InitializeComponent();
        }

        #endregion
    }
}
