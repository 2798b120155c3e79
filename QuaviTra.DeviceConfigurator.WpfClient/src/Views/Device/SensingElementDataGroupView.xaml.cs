using System.Windows;
using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device
{
    /// <summary>
    /// Interaction logic for SensingElementDataGroupView.xaml.
    /// </summary>
    public partial class SensingElementDataGroupView : UserControl
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SensingElementDataGroupView"/> class.
        /// </summary>
        public SensingElementDataGroupView()
        {
            // InitializeComponent loads the XAML; named elements of this view are only available
            // after the call, so later setup code goes below it.
            InitializeComponent();
        }

        #endregion
    }
}
