/*
 * The help window App opens; it only loads its XAML.
 */
using System.Windows;

namespace QuaviTra.DeviceConfigurator.WpfClient.Windows
{
    public partial class HelpWindow : Window
    {
        public HelpWindow()
        {
            this.InitializeComponent();
        }
    }
}
