using System.Windows;
using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device
{
    /// <summary>
    /// Interaction logic for SensingElementDataGroupsView.xaml.
    /// </summary>
    public partial class SensingElementDataGroupsView : UserControl
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SensingElementDataGroupsView"/> class.
        /// </summary>
        public SensingElementDataGroupsView()
        {
            // InitializeComponent loads the XAML, so named elements in this view exist only after
            // this call returns; further setup must follow it.
            InitializeComponent();
        }

        #endregion
    }
}
