/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content through
 * InitializeComponent, with no other logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device
{
    /// <summary>
    /// Interaction logic for SensingElementExchangeCounterView.xaml.
    /// </summary>
    public partial class SensingElementExchangeCounterView : UserControl
    {
        public SensingElementExchangeCounterView()
        {
            InitializeComponent();
        }
    }
}
