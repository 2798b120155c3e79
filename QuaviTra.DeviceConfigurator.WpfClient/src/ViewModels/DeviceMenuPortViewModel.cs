/*
 * Backs one device port in the menu. It holds the list of device item view models found on that
 * port, the serial settings to try when scanning, and, for an MCP2221 port, a switch between UART
 * and I2C. ScanDevicesAsync marks the port as scanning, applies any requested transport mode and
 * syncs the selected device. It then clears and disposes the current items, gives the checked
 * settings to a serial port and asks the device manager to scan. Afterwards it sends
 * InitializeDeviceMenuItemMessage with the item to preselect. A rescan can also come from a
 * ScanPortMessage (only on ports that aren't emulations) or from saving the settings.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.DeviceConfigurator.WpfClient.Messages;
using QuaviTra.DeviceConfigurator.WpfClient.Services;
using QuaviTra.DeviceConfigurator.WpfClient.Settings;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;
using QuaviTra.NetStd.Communication;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Ports;
using QuaviTra.NetStd.MCP2221;

using Microsoft.Extensions.Logging;

using softaware.ViewPort.Commands;
using softaware.ViewPort.Messaging;

#endregion

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels
{
  public class DeviceMenuPortViewModel : LocalizationViewModelBase, IReceiver<ScanPortMessage>
  {
    protected readonly DeviceService deviceService;
    protected readonly IMessenger messenger;
    protected readonly IComDeviceManager deviceManager;
    protected readonly IDialogService dialogService;
    private readonly ApplicationSettings applicationSettings;
    private readonly ILogger logger;

    private bool isExpanded;
    private bool isScanning;
    private bool portAccessDenied;
    private IMCP2221Port? mCP2221Port;
    private bool isI2CChecked;
    /// <summary>
    /// Holds the transport mode the next scan should apply; it is set through IsI2CChecked, and
    /// while it is Undefined the scan leaves the port's mode alone.
    /// </summary>
    private MCP2221_Transport_Protocol mcpTransport;
    private bool i2cSwitchEnabled;

    public DeviceMenuPortViewModel(
              IComDeviceManager deviceManager,
              IMessenger messenger,
              IDialogService dialogService,
              IDevicePort port,
              DeviceService deviceService,
              ApplicationSettings applicationSettings,
              ILogger logger)
    {
      this.deviceManager = deviceManager ?? throw new ArgumentNullException(nameof(deviceManager));
      this.messenger = messenger ?? throw new ArgumentNullException(nameof(messenger));
      this.dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
      this.Port = port;
      this.deviceService = deviceService ?? throw new ArgumentNullException(nameof(deviceService));
      this.applicationSettings = applicationSettings ?? throw new ArgumentNullException(nameof(applicationSettings));
      this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
      Devices = new ObservableCollection<DeviceMenuItemViewModel>();

      // Both commands are blocked while scanning or while any item is initializing, and Remove
      // also needs at least one item. The IsScanning setter and DeviceVm_PropertyChanged call
      // RaiseCanExecuteChanged, so the UI rechecks these conditions.
      ScanDevicesCommand = new(ScanDevicesAsync, () => !IsScanning && !Devices.Any(x => x.IsInitializing));
      RemoveDevicesCommand = new(RemoveCurrentDevicesAsync, () => !IsScanning && Devices.Any() && !Devices.Any(x => x.IsInitializing));
      ResetSettingsCommand = new(ResetSettings);
      SaveSettingsCommand = new(SaveSettingsCommandHandler);
      ShowHelpCommand = new(vm => this.messenger.Send(new ShowHelpMessage(vm)));

      // Emulation ports start expanded and never register for ScanPortMessage, so their devices
      // are not rescanned by message.
      IsExpanded = this.Port is IDevicePortEmulation;
      InitDefaultSettings();

      if (!(this.Port is IDevicePortEmulation))
      {
        this.messenger.Register(this);
      }

      // Setting IsI2CChecked here also sets mcpTransport, so the first scan writes the port's
      // current mode back to it.
      if (this.Port is IMCP2221Port port1)
      {
        MCP2221Port = port1;
        i2cSwitchEnabled = true;
        IsI2CChecked = port1.CurrentTransportMode == MCP2221_Transport_Protocol.I2C;
      }
    }

    #region Properties

    public virtual bool SwitchUartToI2cAvailable => MCP2221Port != null && !IsScanning;

    public override IEnumerable<HelpTextLine> HelpTextLines => [new HelpTextLine(){ TextResourceKey = nameof(Properties.HelpResources.PortSettings_Description)}];

    /// <summary>
    /// Returns an empty string for any mode other than I2C or UART, for example Undefined.
    /// </summary>
    public string SwichtToI2cText
    {
      get
      {
        var retValue = string.Empty;
        switch (mcpTransport)
        {
          case MCP2221_Transport_Protocol.I2C:
            retValue = "I2C";
            break;
          case MCP2221_Transport_Protocol.UART:
            retValue = "UART";
            break;
        }

        return retValue;
      }
    }

    public bool IsI2CChecked
    {
      get => isI2CChecked;

      set
      {
        SetProperty(ref isI2CChecked, value);
        // Only records the wanted mode; the port itself is switched at the start of the next scan.
        mcpTransport = value ? MCP2221_Transport_Protocol.I2C : MCP2221_Transport_Protocol.UART;
        RaisePropertyChanged(() => SwichtToI2cText);
      }
    }

    public IMCP2221Port? MCP2221Port
    {
      get => mCP2221Port;

      private set
      {
        SetProperty(ref mCP2221Port, value);
        RaisePropertyChanged(() => SwitchUartToI2cAvailable);
        RaisePropertyChanged(() => SwichtToI2cText);
        RaisePropertyChanged(() => IsI2CChecked);
        RaisePropertyChanged(() => I2cSwitchEnabled);
      }
    }

    public bool I2cSwitchEnabled
    {
      get => i2cSwitchEnabled;

      private set => SetProperty(ref i2cSwitchEnabled, value);
    }

    public IDevicePort Port { get; private set; }

    public bool PortAccessDenied
    {
      get => portAccessDenied;
      private set => SetProperty(ref portAccessDenied, value);
    }

    public ObservableCollection<DeviceMenuItemViewModel> Devices { get; set; }

    public ObservableCollection<MenuPortSetting> MenuPortSettings { get; set; }

    public bool IsExpanded
    {
      get => isExpanded;
      set => SetProperty(ref isExpanded, value);
    }

    public bool IsScanning
    {
      get => isScanning;
      set
      {
        SetProperty(ref isScanning, value);
        RaisePropertyChanged(nameof(ShowScanButton));
        RaisePropertyChanged(nameof(ShowRemoveButton));
        ScanDevicesCommand.RaiseCanExecuteChanged();
        RemoveDevicesCommand.RaiseCanExecuteChanged();
      }
    }

    public bool ShowScanButton => !IsScanning && this.Port is not IDevicePortEmulation;

    public bool ShowRemoveButton => !IsScanning && this.Port is not IDevicePortEmulation;
    public AsyncCommand SaveSettingsCommand { get; set; }
    public Command<LocalizationViewModelBase> ShowHelpCommand { get; private set; }

    public bool ShowPortSettings => Port is IDevicePortSerial;

    /// <summary>
    /// String form of each checked setting; it is raised again once a scan has handed these
    /// settings to a serial port.
    /// </summary>
    public IReadOnlyCollection<string> ActivePortSettings => this.MenuPortSettings.Where(s => s.IsChecked).Select(s => s.ComPortSettings.ToString()).ToList();
    public Command ResetSettingsCommand { get; set; }
    public AsyncCommand ScanDevicesCommand { get; set; }
    public AsyncCommand RemoveDevicesCommand { get; set; }

    /// <summary>
    /// Builds a new instance on every read (9600 baud, 8 data bits, even parity, one stop bit), so
    /// GetDefaultMenuPortSettings can change each entry on its own.
    /// </summary>
    private static MenuPortSetting DefaultComPortSettings => new MenuPortSetting(
      new ComPortSettings
      {
        Parity = System.IO.Ports.Parity.Even,
        Baudrate = 9600,
        Stopbits = System.IO.Ports.StopBits.One,
        Databits = 8,
      });

    #endregion

    #region Devices list

    /// <summary>
    /// The subscription makes the scan and remove commands follow the item's IsInitializing;
    /// RemoveDevice and ClearDeviceList undo it.
    /// </summary>
    public void AddDevice(DeviceMenuItemViewModel deviceVm)
    {
      deviceVm.PropertyChanged += DeviceVm_PropertyChanged;
      this.Devices.Add(deviceVm);
    }

    public void RemoveDevice(DeviceMenuItemViewModel deviceVm)
    {
      deviceVm.PropertyChanged -= DeviceVm_PropertyChanged;
      this.Devices.Remove(deviceVm);
    }

    #endregion

    #region IReceiver<ScanPortMessage>

    /// <summary>
    /// Reacts only when the message names a device owned by one of this port's items, compared by
    /// reference; if a scan isn't allowed right now, the message is dropped.
    /// </summary>
    public async void Receive(ScanPortMessage message)
    {
      if (message.Device != null && Devices.Any(x => ReferenceEquals(x.Device, message.Device)))
      {
        if (ScanDevicesCommand.CanExecute())
        {
          await ScanDevicesCommand.ExecuteAsync();
        }
      }
    }

    #endregion

    #region Commands

    /// <summary>
    /// Does nothing while any item is initializing. If the selected item has an Id,
    /// DisposeOpenDeviceMessage is sent before the list is cleared and its items disposed.
    /// </summary>
    public async Task RemoveCurrentDevicesAsync()
    {
      if (Devices.Any(device => device.IsInitializing))
      {
        return;
      }

      var device = Devices.FirstOrDefault(d => d.IsSelected);
      if (device?.Id != null)
      {
        this.messenger.Send(new DisposeOpenDeviceMessage());
      }

      var deviceList = ClearDeviceList();
      await DisposeDevicesAsync(deviceList);
    }

    #endregion

    #region Scan

    private async Task ScanDevicesAsync()
    {
      if (Devices.Any(device => device.IsInitializing))
      {
        return;
      }

      // Setting MCP2221Port to null makes SwitchUartToI2cAvailable false, which hides the UART/I2C
      // switch while the scan runs.
      IsScanning = true;
      this.deviceService.PortsInScanMode.Add(Port);
      MCP2221Port = null;
      RaisePropertyChanged(() => SwitchUartToI2cAvailable);

      try
      {
        if (Port is IMCP2221Port mcp && mcpTransport != MCP2221_Transport_Protocol.Undefined)
        {
          MCP2221Port = mcp;
          RaisePropertyChanged(() => SwitchUartToI2cAvailable);
          await (MCP2221Port?.SetTransportMode(mcpTransport));
        }

        // The scan waits until the receiver of SyncDeviceMessage completes the
        // TaskCompletionSource.
        if (this.Devices.Any(device => device.IsSelected))
        {
          var tcs = new TaskCompletionSource<bool>();
          this.messenger.Send(new SyncDeviceMessage(tcs));
          await tcs.Task;
        }

        // Taken before RemoveCurrentDevicesAsync clears the list, so the same device can be
        // preselected after the scan.
        var comPortDeviceId = this.Devices.FirstOrDefault(d => d.IsSelected)?.Id;

        PortAccessDenied = false;
        await RemoveCurrentDevicesAsync();

        if (this.Port is IDevicePortSerial serialPort)
        {
          // Only the checked entries are handed to the port. With the defaults, that is 9600 baud
          // with no parity and 9600 baud with even parity.
          serialPort.SettingsToScan = this.MenuPortSettings.Where(s => s.IsChecked).Select(s => s.ComPortSettings).ToList();
          RaisePropertyChanged(nameof(ActivePortSettings));
        }

        try
        {
          await this.deviceManager.ScanPortAsync(this.Port);
        }
        catch (UnauthorizedAccessException)
        {
          PortAccessDenied = true;
          return;
        }
        catch (QuaviTra.NetStd.Communication.Protocol.Omniport.OmniportNeedsPinException)
        {
          var pin = await this.dialogService.OpenDevicePinDialogAsync();

          this.Port.DevicePin = pin;

          await this.deviceManager.ScanPortAsync(this.Port);
        }

        // An item is preselected only if an item with the same Id came back from the scan.
        DeviceMenuItemViewModel? preSelectedVm = null;
        if (comPortDeviceId is not null)
        {
          var comPortDevice = Devices.SingleOrDefault(comPortDevice => comPortDevice.Id == comPortDeviceId);
          if (comPortDevice is not null)
          {
            preSelectedVm = comPortDevice;
          }
        }

        this.messenger.Send(new InitializeDeviceMenuItemMessage(Port, preSelectedVm));

        // Expects every item at this point to have a Device; ClearDeviceList removes these
        // subscriptions again.
        foreach (var device in this.Devices)
        {
          device.Device!.ComPortSettingsChangedEvent += Device_ComPortSettingsChangedEvent;
        }
      }
      catch (UnauthorizedAccessException)
      {
        PortAccessDenied = true;
        logger.LogWarning("Unauthorized access on port: {name}", Port.Name);
      }
      catch (Exception e)
      {
        logger.LogError(e, "Device scan failed!");
      }
      finally
      {
        // Runs on success, failure or early return: the port leaves scan mode, the commands are
        // re-enabled, and the list expands if it found any devices.
        this.deviceService.PortsInScanMode.Remove(Port);
        IsScanning = false;
        RaisePropertyChanged(() => SwitchUartToI2cAvailable);
        if (Devices.Count > 0)
        {
          IsExpanded = true;
          RaisePropertyChanged(() => Devices);
          ScanDevicesCommand.RaiseCanExecuteChanged();
        }
      }

      // ---------------------------------
      // handle uart i2c switch controlles
      // ---------------------------------
      try
      {
        // After a scan that found devices on an MCP2221 port, the checkbox shows the port's actual
        // mode. The switch stays disabled until DisposeDevicesAsync enables it again.
        if (Devices.Count > 0 && this.Port is IMCP2221Port)
        {
          MCP2221Port = Port as IMCP2221Port;
          if (MCP2221Port == null) return;

          mcpTransport = MCP2221Port.CurrentTransportMode;
          IsI2CChecked = mcpTransport == MCP2221_Transport_Protocol.I2C;
          RaisePropertyChanged(() => SwichtToI2cText);
          I2cSwitchEnabled = false;
        }
      }
      catch (Exception e)
      {
        logger.LogError(e, "Port transport mode switch failed!");
      }
    }

    /// <summary>
    /// Picks the entry that Equals the previous settings, else the first unchecked entry, else the
    /// last entry; Last throws if the collection is empty. The chosen entry is overwritten with the
    /// current values and checked. Example: a device moving from 9600 even to 115200 even rewrites
    /// the 9600 even entry, which stays checked.
    /// </summary>
    private void Device_ComPortSettingsChangedEvent(object sender, (ComPortSettings previous, ComPortSettings current) settings)
    {
      var item = this.MenuPortSettings.FirstOrDefault(x => x.ComPortSettings.Equals(settings.previous))
        ?? this.MenuPortSettings.FirstOrDefault(x => !x.IsChecked)
        ?? this.MenuPortSettings.Last();

      item.Baudrate = settings.current.Baudrate;
      item.Databits = settings.current.Databits;
      item.Parity = settings.current.Parity;
      item.Stopbits = settings.current.Stopbits;
      item.IsChecked = true;
    }

    /// <summary>
    /// Does nothing while a scan isn't allowed. Otherwise it stores the settings under the port's
    /// name and then rescans with them.
    /// </summary>
    private async Task SaveSettingsCommandHandler()
    {
      if (ScanDevicesCommand.CanExecute())
      {
        await applicationSettings.UpdateMenuPortSettingsAsync(Port.Name, MenuPortSettings);
        await ScanDevicesCommand.ExecuteAsync();
      }
    }

    #endregion

    #region Settings

    private void InitDefaultSettings()
    {
      // Settings stored for this port name win; the defaults apply only when nothing is stored.
      var portSettings = applicationSettings.GetMenuPortSettingsForPort(Port.Name) ?? GetDefaultMenuPortSettings();
      MenuPortSettings = new ObservableCollection<MenuPortSetting>(portSettings);
    }

    private void ResetSettings()
    {
      // Reloads the stored settings, not the defaults, unless nothing is stored. Because the
      // collection is replaced with a new instance, the change is raised by hand.
      var portSettings = applicationSettings.GetMenuPortSettingsForPort(Port.Name) ?? GetDefaultMenuPortSettings();
      MenuPortSettings = new ObservableCollection<MenuPortSetting>(portSettings);
      RaisePropertyChanged(nameof(MenuPortSettings));
    }

    /// <summary>
    /// Builds five entries. Index 0 is 9600 with no parity and index 1 is 9600 with even parity,
    /// and only these two are set checked here. Indexes 2 and 3 double the previous baud rate to
    /// 19200 and 38400, and index 4 is 9600 × 6 = 57600, all with even parity.
    /// </summary>
    private static ReadOnlyCollection<MenuPortSetting> GetDefaultMenuPortSettings()
    {
      var settings = new MenuPortSetting[5];

      for (var i = 0; i < settings.Length; i++)
      {
        if (i > 1 && i < settings.Length - 1)
        {
          settings[i] = DefaultComPortSettings;
          settings[i].Baudrate = settings[i - 1].Baudrate * 2;
        }
        else if (i == settings.Length - 1)
        {
          settings[i] = DefaultComPortSettings;
          settings[i].Baudrate = settings[i].Baudrate * 6;
        }
        else if (i == 0)
        {
          settings[i] = DefaultComPortSettings;
          settings[i].Parity = System.IO.Ports.Parity.None;
          settings[i].IsChecked = true;
        }
        else if (i == 1)
        {
          settings[i] = DefaultComPortSettings;
          settings[i].IsChecked = true;
        }
      }

      return settings.AsReadOnly();
    }

    #endregion

    #region Dispose

    /// <summary>
    /// Task.Run moves the async disposal off the calling thread, which then blocks until every item
    /// is disposed.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);

      if (disposing)
      {
        this.messenger.Deregister(this);
        var devicesToDispose = ClearDeviceList();
        Task.Run(async () => await DisposeDevicesAsync(devicesToDispose)).ConfigureAwait(false).GetAwaiter().GetResult();
      }
    }

    #endregion

    /// <summary>
    /// Removes both event subscriptions and empties Devices. It hands back a snapshot of the
    /// removed items, which the caller must dispose.
    /// </summary>
    private ReadOnlyCollection<DeviceMenuItemViewModel> ClearDeviceList()
    {
      foreach (var device in Devices)
      {
        device.PropertyChanged -= DeviceVm_PropertyChanged;
      }

      var devicesToDispose = Devices.ToList().AsReadOnly();

      Devices.Clear();

      foreach (var device in devicesToDispose.Where(d => d.Device != null).Select(d => d.Device))
      {
        device!.ComPortSettingsChangedEvent -= Device_ComPortSettingsChangedEvent;
      }

      RemoveDevicesCommand.RaiseCanExecuteChanged();

      return devicesToDispose;
    }

    /// <summary>
    /// Only IsInitializing changes matter here, because both command conditions depend on it.
    /// </summary>
    private void DeviceVm_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(DeviceMenuItemViewModel.IsInitializing))
      {
        ScanDevicesCommand.RaiseCanExecuteChanged();
        RemoveDevicesCommand.RaiseCanExecuteChanged();
      }
    }

    /// <summary>
    /// Disposes all items at the same time. The I2C switch is enabled again even when the list was
    /// empty.
    /// </summary>
    private async Task DisposeDevicesAsync(IReadOnlyCollection<DeviceMenuItemViewModel> devicesToDispose)
    {
      if (devicesToDispose != null && devicesToDispose.Count > 0)
      {
        await Task.WhenAll(devicesToDispose.Select(d => d.DisposeAsync().AsTask()));
      }

      I2cSwitchEnabled = true;
    }
  }
}
