/*
 * Loads the XAML content of a user control, with no logic of its own.
 */
using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views
{
    public partial class BreadCrumbsView : UserControl
    {
        public BreadCrumbsView()
        {
            InitializeComponent();
        }
    }
}
