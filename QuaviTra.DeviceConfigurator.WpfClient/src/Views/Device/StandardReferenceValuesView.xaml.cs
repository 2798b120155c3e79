using System.Windows;
using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device
{
    /// <summary>
    /// Interaction logic for StandardReferenceValuesView.xaml.
    /// </summary>
    public partial class StandardReferenceValuesView : UserControl
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="StandardReferenceValuesView"/> class.
        /// </summary>
        public StandardReferenceValuesView()
        {
            // InitializeComponent loads the XAML, so named elements of this view exist only after
            // this call returns; any later setup must follow it.
            InitializeComponent();
        }

        #endregion
    }
}
