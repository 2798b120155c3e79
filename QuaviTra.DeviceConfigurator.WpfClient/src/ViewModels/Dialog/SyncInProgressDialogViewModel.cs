using System;
using System.Threading.Tasks;
using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.NetStd.Devices;
using MaterialDesignThemes.Wpf;
using Microsoft.Extensions.Logging;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Dialog
{
  /// <summary>
  /// Writes the changed screens of a device while the dialog is shown, then closes the dialog.
  /// </summary>
  public class SyncInProgressDialogViewModel : DialogBaseViewModel<bool>
  {
    /// <summary>
    /// The host that DialogService opens this dialog in.
    /// </summary>
    private const string DialogIdentifier = "RootDialog";

    private readonly ISyncDeviceConfiguration syncConfiguration;
    private readonly IEEDevice device;
    private readonly ILogger<SyncInProgressDialogViewModel> logger;
    private bool isSyncing;

    public SyncInProgressDialogViewModel(ISyncDeviceConfiguration syncConfiguration, IEEDevice device, ILogger<SyncInProgressDialogViewModel> logger)
    {
      this.syncConfiguration = syncConfiguration ?? throw new ArgumentNullException(nameof(syncConfiguration));
      this.device = device ?? throw new ArgumentNullException(nameof(device));
      this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public override event CloseDialogEventHandler CloseDialog;

    public bool SyncSuccessful { get; private set; }

    public bool IsSyncing
    {
      get => isSyncing;
      private set => SetProperty(ref isSyncing, value);
    }

    /// <summary>
    /// Writes the changes, then closes the dialog; a failure leaves <see cref="SyncSuccessful"/> false.
    /// </summary>
    public async Task StartSyncAsync()
    {
      IsSyncing = true;
      try
      {
        SyncSuccessful = await syncConfiguration.SyncAsync(device, logger);
      }
      catch (Exception ex)
      {
        logger.LogError(ex, "Sync failed");
        SyncSuccessful = false;
      }
      finally
      {
        IsSyncing = false;
      }

      CloseDialog?.Invoke(SyncSuccessful);
      if (DialogHost.IsDialogOpen(DialogIdentifier))
      {
        DialogHost.Close(DialogIdentifier);
      }
    }
  }
}
