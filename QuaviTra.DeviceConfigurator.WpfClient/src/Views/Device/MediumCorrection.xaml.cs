using System.Windows;
using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device
{
    /// <summary>
    /// Interaction logic for MediumCorrection.xaml.
    /// </summary>
    public partial class MediumCorrection : UserControl
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MediumCorrection"/> class.
        /// </summary>
        public MediumCorrection()
        {
            // InitializeComponent loads the XAML; named elements of this control only exist after
            // this call returns, so later setup goes below.
            InitializeComponent();
        }

        #endregion
    }
}
