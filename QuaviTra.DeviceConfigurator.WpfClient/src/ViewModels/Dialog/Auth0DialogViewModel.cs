/*
 * Holds the browser options for a login dialog and the action that closes it; the close command
 * runs that action, and the outcome is stored in Result.
 */
using System;
using Duende.IdentityModel.OidcClient.Browser;
using softaware.ViewPort.Commands;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Dialog
{
  internal class Auth0DialogViewModel : IDialogViewModel
  {
    public Auth0DialogViewModel(BrowserOptions options, Action closeDialog)
    {
      BrowserOptions = options;
      Close = closeDialog;
      CloseCommand = new Command(Close, null);
    }

    public BrowserOptions BrowserOptions { get; }
    public Action Close { get; }
    public Command CloseCommand { get; }


    /// <summary>
    /// Settable so the dialog's view can store the outcome; null until assigned.
    /// </summary>
    public BrowserResult Result { get; set; }

    public string Title => string.Empty;
  }
}
