/*
 * Error dialog model whose title is simply the error text passed in, with no commands.
 */
using softaware.ViewPort.Core;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Dialog
{
  public class ErrorDialogViewModel : NotifyPropertyChanged, IDialogViewModel
  {
    public ErrorDialogViewModel(string errorText)
    {
      Title = errorText;
    }

    public string Title { get; init; }
  }
}
