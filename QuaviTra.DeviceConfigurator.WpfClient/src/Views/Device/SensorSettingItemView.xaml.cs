using System.Windows;
using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device
{
    /// <summary>
    /// Interaction logic for SensorSettingItemView.xaml.
    /// </summary>
    public partial class SensorSettingItemView : UserControl
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SensorSettingItemView"/> class.
        /// </summary>
        public SensorSettingItemView()
        {
            // InitializeComponent loads the XAML, so named elements of this view only exist after
            // it returns; keep setup code below this call.
            InitializeComponent();
        }

        #endregion
    }
}
