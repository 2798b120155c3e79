/*
 * Offers the program version found by an update check and downloads its installer on request.
 * DownloadCommand and CancelCommand are disabled while IsDownloading is true, and its setter
 * re-evaluates both when the value changes. A download that returns no path shows a localized
 * error and leaves the dialog open. A download that returns a path closes the dialog, opens the
 * installer through the shell and shuts the application down.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using QuaviTra.Downloader;
using softaware.ViewPort.Commands;
using softaware.ViewPort.Core;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Dialog
{
  /// <summary>
  /// Offers the new program version the update check found. Download fetches its installer, starts
  /// it and ends this program so the installer can replace it.
  /// </summary>
  public class UpdateVersionDialogViewModel : NotifyPropertyChanged
  {
    private readonly AppDownloader appDownloader;
    private readonly IAppUpdateCheckResult appUpdateCheckResult;
    private readonly Action closeDialog;
    private bool isDownloading;
    private string errorText;

    public UpdateVersionDialogViewModel(AppDownloader appDownloader, IAppUpdateCheckResult appUpdateCheckResult, Action closeDialog)
    {
      this.appDownloader = appDownloader ?? throw new ArgumentNullException(nameof(appDownloader));
      this.appUpdateCheckResult = appUpdateCheckResult ?? throw new ArgumentNullException(nameof(appUpdateCheckResult));
      this.closeDialog = closeDialog ?? throw new ArgumentNullException(nameof(closeDialog));
      // CanExecute reads IsDownloading, so Download and Cancel are unavailable while a download
      // runs.
      DownloadCommand = new AsyncCommand(DownloadAsync, () => !IsDownloading);
      CancelCommand = new Command(closeDialog, () => !IsDownloading);
    }

    public string Version => appUpdateCheckResult.Version;

    public AsyncCommand DownloadCommand { get; }

    public Command CancelCommand { get; }

    public bool IsDownloading
    {
      get => isDownloading;
      private set
      {
        // Only an actual change refreshes the commands' enabled state.
        if (SetProperty(ref isDownloading, value))
        {
          DownloadCommand.RaiseCanExecuteChanged();
          CancelCommand.RaiseCanExecuteChanged();
        }
      }
    }

    public string ErrorText
    {
      get => errorText;
      private set => SetProperty(ref errorText, value);
    }

    private async Task DownloadAsync()
    {
      IsDownloading = true;
      // The downloader reports a failed download as an empty path.
      var installer = await appDownloader.DownloadVersionAsync(appUpdateCheckResult);
      // Reset before the result is checked, so after a failure both commands work again.
      IsDownloading = false;

      // Null and empty both count as a failed download.
      if (string.IsNullOrEmpty(installer))
      {
        ErrorText = Services.LocalizationProvider.GetLocalizedValue<string>("UpdateVersion_DownloadFailed");
        return;
      }

      // The dialog is closed before the installer starts and the application ends.
      closeDialog();
      // With UseShellExecute the operating system opens the downloaded file by its type, so the
      // path need not be an executable the process API can start directly.
      Process.Start(new ProcessStartInfo(installer) { UseShellExecute = true });
      // The running program exits so it no longer blocks the installer from replacing it.
      Application.Current.Shutdown();
    }
  }
}
