using System.Windows;
using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device
{
    /// <summary>
    /// Interaction logic for ResponseTimeView.xaml.
    /// </summary>
    public partial class ResponseTimeView : UserControl
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ResponseTimeView"/> class.
        /// </summary>
        public ResponseTimeView()
        {
            // InitializeComponent loads the XAML, so named elements of this view are reachable
            // only after this call; put setup code after it.
            InitializeComponent();
        }

        #endregion
    }
}
