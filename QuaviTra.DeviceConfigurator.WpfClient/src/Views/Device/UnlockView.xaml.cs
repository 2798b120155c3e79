using System.Windows;
using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device
{
    /// <summary>
    /// Interaction logic for UnlockView.xaml.
    /// </summary>
    public partial class UnlockView : UserControl
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="UnlockView"/> class.
        /// </summary>
        public UnlockView()
        {
            // InitializeComponent loads the XAML; named elements only exist after this call
            // returns, so setup code belongs after it.
            InitializeComponent();
        }

        #endregion
    }
}
