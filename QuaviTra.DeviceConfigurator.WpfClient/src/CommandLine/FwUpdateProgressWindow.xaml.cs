/*
 * Shows the progress window, which refuses to close until AllowClose is set.
 */
using System.Windows;
using System.ComponentModel;

namespace QuaviTra.DeviceConfigurator.WpfClient.CommandLine;

public partial class FwUpdateProgressWindow : Window
{
  public bool AllowClose { get; set; }

  public FwUpdateProgressWindow()
  {
    InitializeComponent();
  }

  private void Window_Closing(object sender, CancelEventArgs e)
  {
    e.Cancel = !AllowClose;
  }
}
