/*
 * Runs a device firmware update behind a progress dialog. The constructor subscribes to the
 * device's feature progress event, and the handler copies only firmware-update percentages into
 * Progress; Dispose removes that subscription again. UpdateFirmwareAsync keeps IsUpdating true
 * around the device call. On failure it logs the error and replaces the version shown in
 * StatusText with the exception message. It raises CloseDialog with the outcome only after
 * IsUpdating is false again.
 */
using System;
using System.Threading.Tasks;
using QuaviTra.Downloader.DeviceFirmware;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using Microsoft.Extensions.Logging;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Dialog
{
  /// <summary>
  /// Writes a firmware to the device while the dialog shows the progress; the dialog closes with
  /// the result when the update has ended.
  /// </summary>
  public class FirmwareUpdateDialogViewModel : DialogBaseViewModel<bool>
  {
    private readonly IEEDevice device;
    private readonly ILogger<FirmwareUpdateDialogViewModel> logger;
    private int progress;
    private bool isUpdating;
    private string statusText;

    public FirmwareUpdateDialogViewModel(IEEDevice device, IFirmwareUpdateDefinition firmwareUpdateDefinition, ILogger<FirmwareUpdateDialogViewModel> logger)
    {
      this.device = device ?? throw new ArgumentNullException(nameof(device));
      FirmwareUpdateDefinition = firmwareUpdateDefinition ?? throw new ArgumentNullException(nameof(firmwareUpdateDefinition));
      this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
      // The device's event list keeps this view model reachable until Dispose(true) removes the
      // handler, so the dialog has to be disposed.
      this.device.InitFeatureProgress += Device_InitFeatureProgress;
      // StatusText starts as the version being written; only a failed update replaces it.
      statusText = firmwareUpdateDefinition.FirmwareVersionToDisplay;
    }

    public override event CloseDialogEventHandler CloseDialog;

    public IFirmwareUpdateDefinition FirmwareUpdateDefinition { get; }

    public int Progress
    {
      get => progress;
      private set => SetProperty(ref progress, value);
    }

    public bool IsUpdating
    {
      get => isUpdating;
      private set => SetProperty(ref isUpdating, value);
    }

    public string StatusText
    {
      get => statusText;
      private set => SetProperty(ref statusText, value);
    }

    /// <summary>
    /// Runs the update and closes the dialog with true on success, false on failure.
    /// </summary>
    public async Task UpdateFirmwareAsync()
    {
      // Stays false unless the device call returns without throwing, and that value is what the
      // dialog closes with.
      var success = false;
      IsUpdating = true;
      try
      {
        logger.LogInformation("Firmware update to {version} started", FirmwareUpdateDefinition.FirmwareVersionToDisplay);
        // Progress arrives meanwhile through Device_InitFeatureProgress, not from this call.
        await device.UpdateFirmwareAsync(FirmwareUpdateDefinition);
        logger.LogInformation("Firmware update completed");
        success = true;
      }
      catch (Exception ex)
      {
        logger.LogError(ex, "Firmware update failed");
        StatusText = ex.Message;
      }
      finally
      {
        IsUpdating = false;
      }

      // Raised outside the try block, so the dialog is told to close after both success and
      // failure; with no subscriber nothing happens.
      CloseDialog?.Invoke(success);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Only on explicit disposal; without this the device would keep calling into a closed
        // dialog.
        device.InitFeatureProgress -= Device_InitFeatureProgress;
      }

      base.Dispose(disposing);
    }

    private void Device_InitFeatureProgress(object sender, FeatureProgress e)
    {
      // The device reports progress for other features through the same event; those must not move
      // this dialog's progress bar.
      if (e.FeatureType == DeviceFeature.FirmwareUpdate)
      {
        Progress = e.ProgressPercent;
      }
    }
  }
}
