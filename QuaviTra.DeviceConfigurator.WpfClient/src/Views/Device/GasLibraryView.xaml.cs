using System.Windows;
using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device
{
    /// <summary>
    /// Interaction logic for GasLibraryView.xaml.
    /// </summary>
    public partial class GasLibraryView : UserControl
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GasLibraryView"/> class.
        /// </summary>
        public GasLibraryView()
        {
            // InitializeComponent loads the XAML; named elements of this view are only available
            // after this call, so setup code goes after it.
            InitializeComponent();
        }

        #endregion
    }
}
