using System.Windows;
using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device
{
    /// <summary>
    /// Interaction logic for CrossSectionView.xaml.
    /// </summary>
    public partial class CrossSectionView : UserControl
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CrossSectionView"/> class.
        /// </summary>
        public CrossSectionView()
        {
            // InitializeComponent loads the XAML, and named elements of this view only exist after
            // it returns, so further setup belongs below.
            InitializeComponent();
        }

        #endregion
    }
}
