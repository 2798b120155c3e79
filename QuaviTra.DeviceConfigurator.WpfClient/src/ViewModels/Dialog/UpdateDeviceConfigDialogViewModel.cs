/*
 * Shows the info text of a configuration update and lets the user apply or cancel it. Both
 * commands are disabled while IsRunning is true, and the IsRunning setter re-evaluates their
 * CanExecute whenever the value actually changes. ApplyAsync closes the dialog through the
 * callback only after the update was applied. On failure it logs the error, puts the message in
 * ErrorText and enables both commands again, so the user can retry or cancel.
 */
using System;
using System.Threading.Tasks;
using QuaviTra.NetStd.Devices;
using Microsoft.Extensions.Logging;
using softaware.ViewPort.Commands;
using softaware.ViewPort.Core;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Dialog
{
  /// <summary>
  /// Offers a configuration update the device reported; Apply writes it, Cancel leaves it.
  /// </summary>
  public class UpdateDeviceConfigDialogViewModel : NotifyPropertyChanged
  {
    private readonly IConfigurationUpdate configurationUpdate;
    private readonly ILogger<UpdateDeviceConfigDialogViewModel> logger;
    private readonly Action closeDialog;
    private bool isRunning;
    private string errorText;

    public UpdateDeviceConfigDialogViewModel(IConfigurationUpdate configurationUpdate, ILogger<UpdateDeviceConfigDialogViewModel> logger, Action closeDialog)
    {
      this.configurationUpdate = configurationUpdate ?? throw new ArgumentNullException(nameof(configurationUpdate));
      this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
      this.closeDialog = closeDialog ?? throw new ArgumentNullException(nameof(closeDialog));
      // The CanExecute check on IsRunning keeps a second Apply from starting while one runs.
      ApplyCommand = new AsyncCommand(ApplyAsync, () => !IsRunning);
      // Cancel calls the close callback directly and leaves the update unapplied.
      CancelCommand = new Command(closeDialog, () => !IsRunning);
    }

    public string InfoText => configurationUpdate.InfoText;

    public AsyncCommand ApplyCommand { get; }

    public Command CancelCommand { get; }

    public bool IsRunning
    {
      get => isRunning;
      private set
      {
        // SetProperty reports whether the value changed; setting the same value does not refresh
        // the commands.
        if (SetProperty(ref isRunning, value))
        {
          ApplyCommand.RaiseCanExecuteChanged();
          CancelCommand.RaiseCanExecuteChanged();
        }
      }
    }

    public string ErrorText
    {
      get => errorText;
      private set => SetProperty(ref errorText, value);
    }

    private async Task ApplyAsync()
    {
      IsRunning = true;
      try
      {
        await configurationUpdate.ApplyAsync();
        logger.LogInformation("Configuration update applied");
        // Reset before closing, so the commands are usable again if the same view model is shown
        // again.
        IsRunning = false;
        closeDialog();
      }
      catch (Exception ex)
      {
        logger.LogError(ex, "Configuration update failed");
        // The message stays visible in the open dialog; no close happens on failure.
        ErrorText = ex.Message;
        // Re-enables Apply and Cancel so the user can retry or leave.
        IsRunning = false;
      }
    }
  }
}
