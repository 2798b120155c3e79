/*
 * Shows the device's event log and lets the user download, import and export it.
 * InitializeViewModelAsync fetches the IEventLog handle, and every command handler dereferences it
 * with !, so that call must come first. Downloads and imports replace EventLogElements, which the
 * view shows and the CSV export writes out. JSON export is delegated to the event log. CSV lines
 * are built here. IsDownloading is the shared busy flag: its setter re-evaluates all four
 * commands' CanExecute, resets the progress and clears the import label.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using System.Threading.Tasks;

using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.DeviceConfigurator.WpfClient.Resources;
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using QuaviTra.DeviceConfigurator.WpfClient.Services;
using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Features.EventLog;

using Microsoft.Extensions.Logging;

using softaware.ViewPort.Commands;
using softaware.ViewPort.Messaging;
using softaware.ViewPort.UserInteraction;
using IUserInteractionProvider = QuaviTra.DeviceConfigurator.WpfClient.UserInteraction.IUserInteractionProvider;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
  internal class EventLogViewModel : DeviceDetailAuthViewModelBase
  {
    /// <summary>
    /// One extension serves both as the suggested export file name suffix and as the file type
    /// filter for JSON import and export.
    /// </summary>
    private const string ImportExportFileExtension = "json";

    private readonly IUserInteractionProvider userInteractionProvider;
    private readonly IDialogService dialogService;

    /// <summary>
    /// Set only by InitializeViewModelAsync; handlers use it with ! and assume that call has run.
    /// </summary>
    private IEventLog? eventLog;

    /// <summary>
    /// Stays null until a download, an import or an authentication change fills it.
    /// </summary>
    private IReadOnlyCollection<EventLogElement>? eventLogElements;

    private int downloadProgress;

    private bool isDownloading;

    /// <summary>
    /// Holds the already formatted label text, not the bare file name.
    /// </summary>
    private string? importedFromFile;
    public EventLogViewModel(IComDeviceManager deviceManager, Auth0ClientService auth0Client,
                             IUserInteractionProvider userInteractionProvider, IDialogService dialogService)
                    : base(deviceManager, auth0Client)
    {
      this.userInteractionProvider = userInteractionProvider;
      this.dialogService = dialogService;

      // All four commands are disabled while IsDownloading is true; its setter raises
      // CanExecuteChanged on each of them.
      DownloadEventsCommand = new AsyncCommand(
        DownloadEventsCommandHandler,
        () => false == IsDownloading
      );

      ExportEventsCommand = new AsyncCommand(
        ExportEventsCommandHandler,
        () => false == IsDownloading
      );

      // CSV export also needs at least one element: with a null collection, null > 0 is false, so
      // the command stays disabled.
      ExportToCSVCommand = new AsyncCommand(
        ExportToCSVCommandHandler,
        () => false == IsDownloading && EventLogElements?.Count > 0
      );

      ImportEventsCommand = new AsyncCommand(
        ImportEventsCommandHandler,
        () => false == IsDownloading
      );
    }

    public override IEnumerable<HelpTextLine> HelpTextLines => new HelpTextLine[]
    {
        new HelpTextHeaderLine()
        {
          TextResourceKey = LabelKey
        },
        new HelpTextLine()
        {
              TextResourceKey = nameof(ResourceStrings.EventLog_Description),
              IsAvailableFunc = () => true
        }
    };

    public IReadOnlyCollection<EventLogElement>? EventLogElements
    {
      get => eventLogElements;
      // The CSV command's predicate depends on the element count, so its CanExecute is re-raised
      // on every assignment.
      private set
      {
        eventLogElements = value;
        RaisePropertyChanged(nameof(EventLogElements));
        ExportToCSVCommand.RaiseCanExecuteChanged();
      }
    }

    public AsyncCommand DownloadEventsCommand { get; set; }

    public int DownloadProgress
    {
      get => downloadProgress;
      set => SetProperty(ref downloadProgress, value);
    }

    public AsyncCommand ExportEventsCommand { get; set; }

    public AsyncCommand ExportToCSVCommand { get; set; }

    public AsyncCommand ImportEventsCommand { get; set; }

    public string? ImportedFromFile
    {
      get => importedFromFile;
      set
      {
        // The raw file name is inserted into the localized template; assigning null clears the
        // label.
        importedFromFile = value == null ? null : string.Format(Strings.EventLog_ImportedFromFile, value);
        RaisePropertyChanged(nameof(ImportedFromFile));
      }
    }

    public bool IsDownloading
    {
      get => isDownloading;
      set
      {
        // Side effects run only when SetProperty reports a change. Progress is reset to 0 on both
        // start and end, so the bar is empty again after a download. The import label is cleared
        // on each change.
        if (SetProperty(ref isDownloading, value))
        {
          IsLoading = value;
          DownloadProgress = 0;
          ImportedFromFile = null;

          DownloadEventsCommand.RaiseCanExecuteChanged();
          ExportEventsCommand.RaiseCanExecuteChanged();
          ExportToCSVCommand.RaiseCanExecuteChanged();
          ImportEventsCommand.RaiseCanExecuteChanged();
        }
      }
    }

    /// <summary>
    /// The event log is read-only here, so there is nothing to sync back to the device.
    /// </summary>
    public override bool IsSyncAllowed => false;


    protected override string LabelKey => nameof(ResourceStrings.DeviceMenu_EventLog);

    protected override DeviceFeature[] RequiredDeviceFeatures => new[] { DeviceFeature.EventLog };

    public override void InitializeViewModel()
    {
    }
    public override async Task InitializeViewModelAsync()
    {
      // UpdateProgress is passed as the callback, so the percentages it receives are shown through
      // DownloadProgress.
      eventLog = await Device.GetEventLogAsync(UpdateProgress);
    }

    public override Task SyncConfigurationAsync(ILogger logger)
    {
      return Task.CompletedTask;
    }

    protected override Task AuthenticationChangedAsync()
    {
      // Re-reads the events with the current UserRoles after an authentication change. Before
      // initialization eventLog is null, so the list becomes null and CSV export is disabled.
      EventLogElements = eventLog?.GetEvents(UserRoles);

      return Task.CompletedTask;
    }

    private async Task DownloadEventsCommandHandler()
    {
      await ReadElementsAsync().ConfigureAwait(true);
    }

    private async Task ExportEventsCommandHandler()
    {
      // A suggested name looks like Events_{DeviceName}_{Serial}.json. If no file comes back, the
      // handler does nothing.
      UserFile? userFile = await userInteractionProvider.GetFileToWriteAsync(
        $"Events_{Device.DeviceName}_{Device.SerialNumber.Value}.{ImportExportFileExtension}",
        new FileType("config",
                       ImportExportFileExtension)
        ).ConfigureAwait(true);

      if (userFile != null)
      {
        try
        {
          IsDownloading = true;
          // Setting IsDownloading first disables all commands while the export runs.
          await eventLog!.ExportEvents(userFile.Path, Device.DeviceName, Device.SerialNumber.Value).ConfigureAwait(true);
          await dialogService.OpenInformationDialogAsync(Strings.DeviceInformation_ExportSuccess).ConfigureAwait(true);
        }
        catch (ArgumentException)
        {
          // An ArgumentException gets the localized JSON error message instead of the generic
          // exception dialog.
          await dialogService.OpenInformationDialogAsync(Strings.DeviceInformation_ExportJsonError).ConfigureAwait(true);
        }
        catch (Exception ex)
        {
          await dialogService.OpenExceptionDialogAsync(ex).ConfigureAwait(true);
        }
        finally
        {
          // Runs on success and on failure, so the commands are always re-enabled.
          IsDownloading = false;
        }
      }
    }

    private async Task ExportToCSVCommandHandler()
    {
      UserFile? userFile = await userInteractionProvider.GetFileToWriteAsync(
        $"Events_{Device.DeviceName}_{Device.SerialNumber.Value}.csv",
        new FileType("config", "csv")
        ).ConfigureAwait(true);

      if (userFile != null)
      {
        try
        {
          IsDownloading = true;

          // The second argument false overwrites an existing file, and the text is written as
          // UTF-8.
          using var writer = new StreamWriter(userFile.Path, false, Encoding.UTF8);

          // Fields are separated by semicolons and written without quoting.
          await writer.WriteLineAsync("Timestamp;Id;Type;Description;AdditionalInfo").ConfigureAwait(true);
          // The ! relies on the command's CanExecute, which requires a non-empty collection.
          foreach (var element in EventLogElements!)
          {
            // The millisecond timestamp is written as a TimeSpan; for example, 90061000 ms becomes
            // 1.01:01:01. The type is translated through the key Enum_{EnumTypeName}_{value}.
            string line = string.Format("{0};{1};{2};{3};{4}",
                                         TimeSpan.FromMilliseconds(element.Timestamp),
                                         element.Id,
                                         FromTranslation($"Enum_{element.Type.GetType().Name}_{element.Type}"),
                                         element.Description,
                                         element.AdditionalInfo);

            await writer.WriteLineAsync(line).ConfigureAwait(true);
          }

          await dialogService.OpenInformationDialogAsync(Strings.DeviceInformation_ExportSuccess).ConfigureAwait(true);
        }
        catch (Exception ex)
        {
          await dialogService.OpenExceptionDialogAsync(ex).ConfigureAwait(true);
        }
        finally
        {
          IsDownloading = false;
        }
      }
    }

    private async Task ImportEventsCommandHandler()
    {
      UserFile? userFile = await userInteractionProvider.GetFileToReadAsync(new FileType("config",
                                                                                         ImportExportFileExtension)
                                                                                 ).ConfigureAwait(true);

      if (userFile != null)
      {
        try
        {
          // Only IsLoading is set here, not IsDownloading, so the commands' CanExecute states do
          // not change during an import.
          IsLoading = true;
          // Cleared before the attempt, so a failed import never leaves an earlier file name on
          // screen.
          ImportedFromFile = null;

          // The loaded elements replace whatever was downloaded before, filtered with the current
          // UserRoles.
          EventLogElements = await eventLog!.ImportEvents(userFile.Path, UserRoles).ConfigureAwait(true);

          // Reached only after a successful import; the setter wraps the name into the localized
          // label.
          ImportedFromFile = Path.GetFileName(userFile.Path);
        }
        catch (ArgumentException)
        {
          await dialogService.OpenInformationDialogAsync(Strings.DeviceInformation_ExportJsonError).ConfigureAwait(true);
        }
        catch (Exception ex)
        {
          await dialogService.OpenExceptionDialogAsync(ex).ConfigureAwait(true);
        }
        finally
        {
          IsLoading = false;
        }
      }
    }

    private async Task ReadElementsAsync()
    {
      try
      {
        IsDownloading = true;
        // The busy flag is set before the call and cleared in finally, so failures still re-enable
        // the commands.
        EventLogElements = await eventLog!.DownloadEvents(UserRoles).ConfigureAwait(true);
      }
      catch (Exception ex)
      {
        await dialogService.OpenExceptionDialogAsync(ex).ConfigureAwait(true);
      }
      finally
      {
        IsDownloading = false;
      }
    }

    private void UpdateProgress(int progressPercent)
    {
      // Invoked by the event log during InitializeViewModelAsync with percentage values.
      DownloadProgress = progressPercent;
    }
  }
}
