/*
 * Model for a message dialog with a title and a command that runs the close action; the close
 * button is shown unless the caller asks to hide it.
 */
using System;
using System.Windows.Input;
using softaware.ViewPort.Commands;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Dialog
{
  public class InformationDialogViewModel : IDialogViewModel
  {
    public InformationDialogViewModel(string title, Action closeDialog, bool hideCloseButton = false)
    {
      Title = title;
      this.CloseCommand = new Command(() => closeDialog(), null);
      ShowCloseButton = !hideCloseButton;
    }

    public string Title { get; }
    public bool ShowCloseButton { get; }
    public ICommand CloseCommand { get; set; }
  }
}
