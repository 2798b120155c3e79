using System.Windows;
using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device
{
    /// <summary>
    /// Interaction logic for WorkingPressureView.xaml.
    /// </summary>
    public partial class WorkingPressureView : UserControl
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkingPressureView"/> class.
        /// </summary>
        public WorkingPressureView()
        {
            // InitializeComponent loads the XAML; named elements of this view only exist once it
            // returns, so any setup code must follow it.
            InitializeComponent();
        }

        #endregion
    }
}
