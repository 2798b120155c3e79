/*
 * Runs the FwUpdate command-line verb: it checks the options, opens a progress window with one row
 * per COM port, and updates every port's device at the same time. Each port task scans for an EE31
 * device and reads its hardware code and firmware version. It then looks up candidate updates
 * online or in local files, picks the newest one, and applies it. Each step writes to that port's
 * row view model. Unless the run is unattended, each task waits for that row's Run or Cancel. Each
 * task returns a numeric code, and the process exit code is the worst of them.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using QuaviTra.Downloader;
using QuaviTra.Downloader.DeviceFirmware;
using QuaviTra.NetStd.Communication;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.Scan;
using QuaviTra.DeviceConfigurator.WpfClient.Options;

namespace QuaviTra.DeviceConfigurator.WpfClient.CommandLine;

class FwUpdateCmd : CmdBase
{
  public FwUpdateCmdOptions Options { get; set; }
  public FirmwareUpdateOptions FwUpdateAppOptions { get; set; }

  public override async Task RunAsync()
  {
    var localFwPath = FwUpdateAppOptions.LocalPath;

    // An empty path or file skips the check, so both options are truly optional.
    if(!string.IsNullOrEmpty(Options.Path) &&
       !Path.Exists(Options.Path))
      throw new ArgumentException(
        "The specified local path does not exist: " + Options.Path);
    if(!string.IsNullOrEmpty(Options.File) &&
       !File.Exists(Options.File))
      throw new ArgumentException(
        "The specified file does not exist: "
        + Options.File);

    // Commas and semicolons both separate ports, and empty entries are dropped. For example,
    // "COM1,,COM2;COM3" yields three ports.
    var ports = Options.ComPorts.Split(new[] { ',', ';' },
      StringSplitOptions.RemoveEmptyEntries);
    var portSettings = string.IsNullOrEmpty(Options.PortSettings) ?
      new ComPortSettings() :
      ComPortSettings.FromString(Options.PortSettings);
    // The prefix check is case-sensitive, so "com3" is rejected.
    if(ports.Any(x => !x.StartsWith("COM")))
      throw new ArgumentException(
        "Invalid port format: Expected format is 'COMx'.");

    // Each row is found again later by matching Port, so this assumes each port is listed once.
    var view = new FwUpdateProgressWindow();
    var viewModel = new FwUpdateProgressWindowViewModel
    {
      ProgressItems = new ObservableCollection<FwUpdateProgressItemViewModel>(
        ports.Select(p => new FwUpdateProgressItemViewModel { Port = p })),
      Unattended = Options.Unattended
    };

    view.DataContext = viewModel;
    view.AllowClose = false;
    // The window is shown before the tasks start so their status changes are visible. The exit
    // code becomes the largest code any port returns. For example, ports ending with 0 and 4 give
    // 4, and any exception (100) outranks all the others.
    view.Show();

    //Run all update tasks in parallel
    Environment.ExitCode = (
        await Task.WhenAll(ports.Select(port =>
          Task.Run(
            ()
              => UpdateFwTask(port, portSettings, Options.BootloaderBaud,
                FwUpdateAppOptions.OnlineUpdateUrl,
                localFwPath,
                Options.Path, Options.File,
                Options.Unattended, viewModel.ProgressItems.Single(x => x.Port == port)
              )
          )
        )
      )).Max();

    // In unattended mode the window closes as soon as all ports finish. Otherwise closing is
    // allowed, and the command waits, polling every 100 ms on the window's own thread, until the
    // user closes the window.
    if(Options.Unattended)
      view.Close();
    else
    {
      view.AllowClose = true;
      while(view.IsVisible)
        await Task.Delay(100);
    }
  }

  /// <summary>
  /// Task to run in parallel for every port.
  /// </summary>
  /// <returns>Result as int code</returns>
  private static async Task<int> UpdateFwTask(string port, ComPortSettings portSettings,
    int? bootloaderBaud, string updateUrl, string? localPath,
    string? searchPath, string? forceFile, bool unattended,
    FwUpdateProgressItemViewModel progressItem)
  {
    // The codes returned are 0 done, 1 no device, 2 hardware code read failed, 3 firmware version
    // read failed, 4 no update found, 5 cancelled, and 100 any exception.
    try
    {
      var scanResult = await DeviceScan.StartUARTAsync(port,
        new[] { portSettings });

      bool isBootloader = false;

      if(scanResult.EE31.Length == 0)
      {
        progressItem.Status = $"No EE31 devices found on port {port}";
        return 1;
      }
      // Only the first EE31 device found on the port is handled.
      progressItem.Device = scanResult.EE31[0].ModelText;
      IEE31Protocol device = scanResult.EE31[0].EE31;
      ushort hwCode = 0;
      var modelText = scanResult.EE31[0].ModelText;

      // A device already in bootloader reports its hardware code in the scan result. Otherwise the
      // code is queried, and the first one returned is used.
      if(scanResult.EE31[0].IsBootloader)
      {
        hwCode = scanResult.EE31[0].HWCode;
        isBootloader = true;
      }
      else
      {
        //Get HW Code from device
        var hwCodeResult = await device.GetHWCodeAsync();
        if(hwCodeResult.Code != EECmdResultCode.Success)
        {
          progressItem.Status = $"Failed to get hardware code ({hwCodeResult.Code})";
          return 2;
        }
        hwCode = hwCodeResult.HWCodes[0];
      }
      // For example, a code of 258 shows as "258 (0x0102)".
      progressItem.HwCode = $"{hwCode} (0x{hwCode:X4})";

      //get fw rev
      var rev = await device.GetFWVersionAsync(
        GetFirmwareRevCmdParams.FromMain(false));
      var fwCurrent = string.Empty;
      uint? fwBuild = null;
      if(rev.Code != EECmdResultCode.Success)
      {
        progressItem.Status = $"Failed to get firmware version ({rev.Code})";
        return 3;
      }
      else
      {
        fwCurrent = VersionFormat.FormatFirmwareVersionForDisplay(
          rev.Major, rev.Minor, rev.Revision);
        fwBuild = rev.BuildNumber;
      }
      // A missing build number leaves just the version followed by a trailing space.
      progressItem.FwCurrent = $"{fwCurrent} {(fwBuild == null ? string.Empty : fwBuild)}";

      var fwDownloader
        = new FirmwareDownloader(updateUrl, localPath, new[] { searchPath! });

      //Get update definitions
      IReadOnlyCollection<IFirmwareUpdateDefinition> updateDefinitions;
      // With no forced file, updates are searched online and in the local paths. Otherwise only
      // the given file is checked. In both cases the hardware code counts as a bootloader code
      // only when the device is in bootloader.
      if(string.IsNullOrEmpty(forceFile))
      {
        updateDefinitions
          = await fwDownloader.GetDeviceFirmwareUpdatesAsync(modelText,
            isBootloader ? hwCode : null, fwCurrent, fwBuild, new[] { hwCode },
            Array.Empty<byte>(), Array.Empty<byte>(), Array.Empty<byte>(),
            true, false, false, m => Trace.WriteLine(m));
      }
      else
        updateDefinitions = fwDownloader.GetDeviceFirmwareUpdateLocal(forceFile,
          modelText,
          isBootloader ? hwCode : null, fwCurrent, fwBuild, new[] { hwCode },
          Array.Empty<byte>(),
          Array.Empty<byte>(), Array.Empty<byte>(),
          true, false, false, m => Trace.WriteLine(m));

      if(updateDefinitions.Count == 0)
      {
        progressItem.Status = "No suitable update(s) found";
        return 4;
      }

      // The candidates are sorted by their coded display version, and the last one, the highest,
      // is applied.
      var latestUpdate = updateDefinitions.OrderBy(x
          => VersionFormat.BuildFirmwareVersionCoded(
            x.FirmwareVersionToDisplay))
        .Last();

      progressItem.FwNew
        = $"{latestUpdate.FirmwareVersionToDisplay} {latestUpdate.BuildNumber}";

      if(!unattended)
      {
        progressItem.Status = "waiting for user input";
        // Polls every 100 ms for the flags that the row's Run and Cancel commands set.
        while(!progressItem.Run && !progressItem.Cancel)
          await Task.Delay(100);

        if(progressItem.Cancel)
        {
          progressItem.Status = "Canceled by user";
          return 5;
        }
      }

      // The bootloader flag comes from the scan. Only percentage progress is forwarded to the row,
      // and the other callbacks are ignored.
      await FirmwareUpdater.ApplyAsync(device,
        BusProtocolType.EE31Slave, latestUpdate, scanResult.EE31[0].IsBootloader,
        bootloaderBaud, _ => { },
        progress => progressItem.Progress = progress,
        (_, _) => { });

      progressItem.Status = "Done";
      return 0;
    }
    catch(Exception ex)
    {
      progressItem.Status = "Error: " + ex.Message;
      return 100;
    }
  }
}
